/*
 * Drives the recharge screen. OnLoad picks the product source by platform flag: UC or KY registers
 * one channel under pay ID "1000" and fetches products over HTTP, and other platforms finish
 * loading and show the cash balance. OnGetPayChannel builds a local channel table and feeds it
 * through ActivateMenu and GetPayChannelProduct into ExUIMenuGroups, which renders the goods.
 * OnBuy, OnClickMenu and the YiBao handlers then read the selection back from ExUIMenuGroups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class Recharge : MonoBehaviour
{
	public ExUIMenuGroups m_ExUIMenuGroups;

	public UILabel m_CashNum;
	//-----------------易宝支付相关的数据------------------
	public GameObject m_yiBaoUI;
	public UIInput m_InputValue;
	public UIInput m_InputAcc;
	public UIInput m_InputPwd;

	/// <summary>
	/// Local y the YiBao panel moves to while the first input has focus; the second and third
	/// inputs add 100 and 200.
	/// </summary>
	public float m_fInputHeight = 78f;
	//------支付宝中关闭苹果支付的生存的一个背面图--
	public GameObject m_Obj;
	
	/// <summary>
	/// Channel table searched by OnBuy and GetPayChannelInfo; InitLocalPlayInfo replaces it with a
	/// new array.
	/// </summary>
	public PayChanelInfo[] m_tempChannelInfo;
	public UISprite m_pobjLine;	//渠道标题的色块
	public UIGrid m_pobjGrid;	//界面上6个按钮
	/// <summary>
	/// Length of the array InitLocalPlayInfo allocates; that method writes element 0, so the value
	/// must be at least 1.
	/// </summary>
	public int channel_count = 1;	//支付渠道总数，因为苹果审核的问题该值默认为1

		
	/// <summary>
	/// Maps a pay ID to a position in m_tempChannelInfo; Dictionary.Add throws on a duplicate key,
	/// so each pay ID can be registered only once per instance.
	/// </summary>
	Dictionary<string, int> m_dicPayChannel = new Dictionary<string, int>();

	void OnLoad (UISystem.LoadOperation op)
	{
	    
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
        {
            op.bInLoading = true;
            m_dicPayChannel.Add( "UCPAY", 1000);
			// Setting Index 0 before ActivateMenu keeps it, because ActivateMenu fills only an
			// unset selection, and the first button it enables receives Index 0 while its counter
			// is still 0.
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("UCPAY", "1000");
            ShowUCProducts();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
        {
            op.bInLoading = true;
            m_dicPayChannel.Add("ALIPAY", 1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("ALIPAY", "1000");
            ShowKYProducts();
            // Returns here, so on KY the balance label and YiBao panel are left as they are; the
            // UC branch carries on to them.
            return;
        }
		UISystem.Instance.OnLoadOK(gameObject);
		
		m_yiBaoUI.gameObject.SetActive (false);
		//支付宝将苹果支付关闭
			m_CashNum.text = UserData.Instance.Info.Cash.ToString();
			if(Singleton<LanguageSystem>.Instance.CurrentLanguage == "en"){
				m_Obj.SetActive(false);
			}
	}


	void Update() {
		//-----------------易宝支付相关的UI位置跟随输入内容跳转---------------------
		var ts = m_yiBaoUI.transform.localPosition;
		if(m_InputValue.selected){
			ts.y = m_fInputHeight;
		}else if(m_InputAcc.selected){
			ts.y = m_fInputHeight + 100;
		}else if(m_InputPwd.selected){
			ts.y = m_fInputHeight + 200;
		}else{
			ts.y = 0;
		}
		m_yiBaoUI.transform.localPosition = ts;
	}
	
	void OnBuy(){
		
		if (GameClient.Instance.hasPlatform (GameClient.MasterPlatform.UC) ||GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
		{
			
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
			                                   {
				Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
				msgbox.Init("pay_closed", "dialog_sclose");
			});
			
		}else if(m_ExUIMenuGroups.GetSelectGoods() != null)
        {
            if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
            {
                float price = float.Parse(m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
                int serverId = UCConfig.serverid;
                string yuid = UserData.Instance.Info.UID;
                string yname = UserData.Instance.Info.NickName;
                string ylevel = UserData.Instance.Info.Level.ToString();
                string ytradeno = m_ExUIMenuGroups.GetSelectGoods().productId;

                string host = GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=DepositUC&platform=uc";
                UCGameSdk.pay(false, price, serverId, yuid, yname, ylevel, ytradeno, host);
            }
            else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
            {
                UISystem.Instance.ShowLoading(this.gameObject);
                HttpClient.Instance.Request("deposit_kuaiyong.php?do=KuaiYongBillno", null, (Response ret) =>
                {
                    UISystem.Instance.OnLoadOK(this.gameObject);
                    if (!ret.Success)
                    {
                        return;
                    }
                    Debug.Log("KuaiYongBillno back:" + ret.ToJson());
                    var tradeno = ret.Data["billno"].ToString();
                    var productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
                    var productTradeno = "YOUR_APP_ID";
                    var productMac = string.Empty;
                    var productName = m_ExUIMenuGroups.GetSelectGoods().productName;
                    var productApiKey = "YOUR_API_KEY";
                    var httpPostBodyString = string.Empty;
                    MiniPlugin.showPayView(tradeno,
                                         productPrice,
                                         productTradeno,
                                         productMac,
                                         productName,
                                         productApiKey,
                                         httpPostBodyString);
                });
            }
            else
            {
                // GetSelectGoods is evaluated anew on each call, and for the YiBao pay ID each
                // call builds a fresh copy.
                DebugLog.Log("webPay : " + m_ExUIMenuGroups.GetMenuPayID(m_ExUIMenuGroups.SelectMenu) + "   " + m_ExUIMenuGroups.GetSelectGoods());
                //网页支付
                if (!string.IsNullOrEmpty(m_ExUIMenuGroups.GetSelectGoods().productId)
                    && m_ExUIMenuGroups.GetSelectGoods().productId.IndexOf("cashpackage") != -1)
                {
                    //去服务器取剩余月卡商品天数，判断当前月卡是否快到期，用于防止月卡在到期一天内被再次购买，造成时间白白浪费
                    int surplusDays = 0;
                    // Remaining whole days on the card; TimeSpan.Days truncates, so 2 days 23
                    // hours counts as 2, and an expiry not in the future leaves 0.
                    if (UserData.Instance.Info.CardExpire > DateTime.Now)
                    {
                        TimeSpan t = UserData.Instance.Info.CardExpire - DateTime.Now;
                        surplusDays = t.Days;
                    }
                    // Another card is refused while more than 2 whole days remain; the box shows
                    // how many days exceed that, for example 5 remaining shows 3.
                    if (surplusDays > 2)
                    {
                        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                        {
                            Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                            var param = new string[1] { (surplusDays - 2).ToString() };
                            msgbox.Init("monthCardDaysFull", string.Empty);
                            msgbox.setFormatInfo(param);
                        });
                        return;
                    }

                }
                bool productFound = false;
                // The selected product must appear under the selected button's pcId in
                // m_tempChannelInfo.
                string menuPayID = m_ExUIMenuGroups.GetMenuPayID(m_ExUIMenuGroups.SelectMenu);
                //搜索支付配置文件
                foreach (PayChanelInfo tmp in m_tempChannelInfo)
                {
                    if (tmp.pcId == menuPayID && tmp.PayChannelProductInfo.Count > 0)
                    {
                        foreach (PayChannelProductInfo pinfo in tmp.PayChannelProductInfo)
                        {
                            if (pinfo.productId == m_ExUIMenuGroups.GetSelectGoods().productId)
                            {
                                DebugLog.Log("Game productId = " + pinfo.productId);
                                productFound = true;
                                break;
                            }
                        }
                        // Stops after the first channel whose pcId matches and has products,
                        // whether or not the product was found in it.
                        break;
                    }
                }
                if (!productFound)
                {
                    // Shows an error box when the product is not in that channel's list.
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                    {
                        Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                        msgbox.Init("yibao_10000", null);
                    });

                }
            }
        }else{
			// Reached when GetSelectGoods returns null, either because nothing is selected or
			// because the selection cannot be resolved.
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
				Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
				box.Init("请先选择商品", null);
			});
		}
	}
	
	void OnReturn() {
		UISystem.Instance.Backward(this.gameObject);	
	}
	
	//从服务器获取商品信息
	private void ShowQQProducts() {
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo",null,(Response ret) => {
			UISystem.Instance.OnLoadOK(this.gameObject);
			if (!ret.Success) {
				return;
			}
			JsonData goods = ret.Body["PayInfos"][0]["Products"];
			for (var i = 0; i < goods.Count; i++) {
				GoodsData goodItem = new GoodsData ();
				goodItem.payID = "1000";
				goodItem.productDefaultPrice = goods [i] ["Memory"].ToString ();
				goodItem.productPoint = goods [i] ["Cash"].ToString (); ;
				goodItem.productId = goods [i] ["ProductId"].ToString (); ;
				goodItem.productDefaultCurrency = "CNY";
				goodItem.productName = goods [i] ["Description"].ToString ();
				m_ExUIMenuGroups.AddGoods (goodItem);
			}
			m_ExUIMenuGroups.ShowNowPageGoods ();
		});
	}
    //从服务器获取商品信息
	private void ShowUCProducts()
	{
		// Fetches products from the server and files each one under pay ID "1000", the ID
		// activated in OnLoad, so ShowNowPageGoods finds them under the selected button.
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo", null, (Response ret) =>
			{
				// OnLoadOK runs before the success check, so loading ends even when the request
				// fails.
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (!ret.Success)
				{
					return;
				}
				// Only the first PayInfos entry is read; Memory becomes the price and Cash the
				// point count, all kept as strings.
				JsonData goods = ret.Body["PayInfos"][0]["Products"];
				for (var i = 0; i < goods.Count; i++)
				{
					GoodsData goodItem = new GoodsData();
					goodItem.payID = "1000";
					goodItem.productDefaultPrice = goods[i]["Memory"].ToString();
					goodItem.productPoint = goods[i]["Cash"].ToString();
					goodItem.productId = goods[i]["ProductId"].ToString();
					goodItem.productDefaultCurrency = "CNY";
					goodItem.productName = goods[i]["Description"].ToString();
                    m_ExUIMenuGroups.AddGoods(goodItem);
				}
                m_ExUIMenuGroups.ShowNowPageGoods();
			});
	}

    //从服务器获取商品信息
	private void ShowKYProducts()
	{
		// Same mapping as ShowUCProducts, with the raw response also logged.
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo",null,(Response ret) => {
			UISystem.Instance.OnLoadOK(this.gameObject);
			if (!ret.Success) {
				return;
			}
            DebugLog.Log(ret.ToJson());
			JsonData goods = ret.Body["PayInfos"][0]["Products"];
			for (var i = 0; i < goods.Count; i++) {
				GoodsData goodItem = new GoodsData ();
				goodItem.payID = "1000";
				goodItem.productDefaultPrice = goods [i] ["Memory"].ToString ();
				goodItem.productPoint = goods [i] ["Cash"].ToString (); ;
				goodItem.productId = goods [i] ["ProductId"].ToString (); ;
				goodItem.productDefaultCurrency = "CNY";
				goodItem.productName = goods [i] ["Description"].ToString ();
                m_ExUIMenuGroups.AddGoods(goodItem);
			}
            m_ExUIMenuGroups.ShowNowPageGoods();
		});
	}

	void InitLocalPlayInfo(){
		// Allocates channel_count slots and fills slot 0 with one channel and six products; its
		// pcId "1" is the pay ID that OnGetPayChannel activates and loads.
		m_tempChannelInfo = new PayChanelInfo[channel_count];
		m_tempChannelInfo [0] = new PayChanelInfo ();
		m_tempChannelInfo [0].payChannel = "WINPHONE";
		m_tempChannelInfo [0].pcId = "1";
		m_tempChannelInfo [0].PayChannelProductInfo = new List<PayChannelProductInfo> ();
		PayChannelProductInfo temPayChan = new PayChannelProductInfo ();
		temPayChan.gpId = string.Empty;
		temPayChan.productCreateDate = string.Empty;
		temPayChan.productDefaultCurrency = string.Empty;
		temPayChan.productDefaultPrice = "CNY 6";
		temPayChan.productId = "com.sysalin.cash50";
		temPayChan.productName = "勾玉 x50";
		temPayChan.productState = string.Empty;
		temPayChan.productType = "CNY";
		temPayChan.productPoint = string.Empty;
		m_tempChannelInfo [0].PayChannelProductInfo.Add (temPayChan);
		
		temPayChan = new PayChannelProductInfo ();
		temPayChan.gpId = string.Empty;
		temPayChan.productCreateDate = string.Empty;
		temPayChan.productDefaultCurrency = string.Empty;
		temPayChan.productDefaultPrice = "CNY 31";
		temPayChan.productId = "com.sysalin.cash320";
		temPayChan.productName = "勾玉 x320";
		temPayChan.productState = string.Empty;
		temPayChan.productType = "CNY";
		temPayChan.productPoint = string.Empty;
		m_tempChannelInfo [0].PayChannelProductInfo.Add (temPayChan);
		
		temPayChan = new PayChannelProductInfo ();
		temPayChan.gpId = string.Empty;
		temPayChan.productCreateDate = string.Empty;
		temPayChan.productDefaultCurrency = string.Empty;
		temPayChan.productDefaultPrice = "CNY 55";
		temPayChan.productId = "com.sysalin.cash650";
		temPayChan.productName = "勾玉 x650";
		temPayChan.productState = string.Empty;
		temPayChan.productType = "CNY";
		temPayChan.productPoint = string.Empty;
		m_tempChannelInfo [0].PayChannelProductInfo.Add (temPayChan);
		
		temPayChan = new PayChannelProductInfo ();
		temPayChan.gpId = string.Empty;
		temPayChan.productCreateDate = string.Empty;
		temPayChan.productDefaultCurrency = string.Empty;
		temPayChan.productDefaultPrice = "CNY 98";
		temPayChan.productId = "com.sysalin.cash1100";
		temPayChan.productName = "勾玉 x1100";
		temPayChan.productState = string.Empty;
		temPayChan.productType = "CNY";
		temPayChan.productPoint = string.Empty;
		m_tempChannelInfo [0].PayChannelProductInfo.Add (temPayChan);
		
		temPayChan = new PayChannelProductInfo ();
		temPayChan.gpId = string.Empty;
		temPayChan.productCreateDate = string.Empty;
		temPayChan.productDefaultCurrency = string.Empty;
		temPayChan.productDefaultPrice = "CNY 196";
		temPayChan.productId = "com.sysalin.cash2200";
		temPayChan.productName = "勾玉 x2200";
		temPayChan.productState = string.Empty;
		temPayChan.productType = "CNY";
		temPayChan.productPoint = string.Empty;
		m_tempChannelInfo [0].PayChannelProductInfo.Add (temPayChan);
		
		temPayChan = new PayChannelProductInfo ();
		temPayChan.gpId = string.Empty;
		temPayChan.productCreateDate = string.Empty;
		temPayChan.productDefaultCurrency = string.Empty;
		temPayChan.productDefaultPrice = "CNY 488";
		temPayChan.productId = "com.sysalin.cash6000";
		temPayChan.productName = "勾玉 x6000";
		temPayChan.productState = string.Empty;
		temPayChan.productType = "CNY";
		temPayChan.productPoint = string.Empty;
		m_tempChannelInfo [0].PayChannelProductInfo.Add (temPayChan);
	}
	
	void OnGetPayChannel(int returnCode) {
		// Rebuilds m_tempChannelInfo before activation, so GetPayChannelInfo searches the new
		// table.
		InitLocalPlayInfo ();
		
		if(returnCode == 0)
		{
					
					// Activates only entry 0 and records its pcId with position 0 in
					// m_dicPayChannel.
					for(var i = 0 ; i < 1 ; i++)
					{	//这里具体渠道渠道的支付
						m_ExUIMenuGroups.ActivateMenu(m_tempChannelInfo[i].payChannel,m_tempChannelInfo[i].pcId);
						m_dicPayChannel.Add(m_tempChannelInfo[i].pcId,i);
					}
				
					m_ExUIMenuGroups.Reposition();
					
					// With a selected button, that button's products fill the grid; with no button
					// enabled the selection stays -1 and loading is ended here instead.
					if(m_ExUIMenuGroups.SelectMenu != -1){
						string payID = m_ExUIMenuGroups.GetMenuPayID(m_ExUIMenuGroups.SelectMenu);
						GetPayChannelProduct(payID);
					}else{
						UISystem.Instance.OnLoadOK(this.gameObject);
					}
		}else{
			// Non-zero codes become message keys by prefixing passport_, so code 5 gives
			// passport_5.
			RenbemexSDK.ShowAlphaMsgBox("passport_"+returnCode.ToString());
			UISystem.Instance.OnLoadOK(this.gameObject);
		}
	}
	
	PayChanelInfo GetPayChannelInfo(string payID){
			// Linear search by pcId; null when no entry matches.
			for(int i = 0 ; i < m_tempChannelInfo.Length ; i++){
					if(m_tempChannelInfo[i].pcId == payID){
							return m_tempChannelInfo[i];
					}
			}
			return null;
	}

	void OnClickALIMenu(int index)
	{
		
		// Clicking the already selected button does nothing; otherwise the selection and button
		// sprites change, and ClearUI is broadcast with the index to this object and its children.
		if(m_ExUIMenuGroups.SelectMenu == index)
			return;

		m_ExUIMenuGroups.SelectMenu = index ;
		m_ExUIMenuGroups.RefreshMenuBtns(index);
		BroadcastMessage ("ClearUI", index, SendMessageOptions.DontRequireReceiver);
	}
	
	
	void GetPayChannelProduct(string payID){
			
			PayChanelInfo payChannelInfo = GetPayChannelInfo(payID);
			if(payChannelInfo == null)
			{
					DebugLog.Log("Wrong payID");
					return ;
			}

			// Appends to the pay ID's bucket, so callers clear it first to avoid duplicates, as
			// OnClickMenu does with ClearMenu.
			foreach(PayChannelProductInfo pcp in payChannelInfo.PayChannelProductInfo){
					GoodsData goodItem = new GoodsData();
					goodItem.payID = payID;
					goodItem.productDefaultPrice = pcp.productDefaultPrice.ToString();
					goodItem.productPoint = pcp.productPoint.ToString();
					goodItem.productId = pcp.productId;
					goodItem.productDefaultCurrency = pcp.productDefaultCurrency;
					goodItem.productName = pcp.productName;
					
					m_ExUIMenuGroups.AddGoods(goodItem);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
	}
	
	void OnClickMenu(int index){
		
				// Clicking the selected button again is ignored; an Index held by no button gives
				// a null pay ID and leaves the selection unchanged.
				if(m_ExUIMenuGroups.SelectMenu == index)
					return;
		
				string payID = m_ExUIMenuGroups.GetMenuPayID(index);
				if(!string.IsNullOrEmpty(payID))
				{
						m_ExUIMenuGroups.SelectMenu = index ;
						
						m_ExUIMenuGroups.ClearMenu(payID);
						
					//将选择哪个渠道的支付事件发送过去
						
						GetPayChannelProduct(payID);
				}
	}

	void OnGetUserInfo(Response ret)
	{	

		// Refreshes the label from UserData; ret is not read.
		m_CashNum.text = UserData.Instance.Info.Cash.ToString();

	}
	//点击易宝充值界面的确认
	void OnYiBaoPayOk(){
		string vNum = m_InputValue.text;
		// Checks run in the order amount, card number, password; an empty field puts its hint text
		// into defaultText and stops.
		if (string.IsNullOrEmpty (vNum)) {
			m_InputValue.defaultText = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yibaoDenominationNull");
			return;
		}
		int num = -1;
		// int.TryParse rejects decimals, so an amount of 10.5 stops here with the yibao_7 box.
		if (!int.TryParse (vNum, out num)) {
			RenbemexSDK.ShowAlphaMsgBox("yibao_7");
			return;
		}
		string card = m_InputAcc.text;
		if (string.IsNullOrEmpty (card)) {
			m_InputAcc.defaultText = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yibaoCardNoNull");
			return;
		}
		string pass = m_InputPwd.text;
		if (string.IsNullOrEmpty (pass)) {
			m_InputPwd.defaultText = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yibaoCardPassNull");
			return;
		}
		// For the YiBao pay ID this is the copy from GetSelectGoods, whose productName is the
		// chosen name.
		GoodsData data = m_ExUIMenuGroups.GetSelectGoods();
		UISystem.Instance.ShowLoading(gameObject);
		Renbemex.PassPort.YiBaoPay(card, pass, vNum, data.productId, data.productName, (Renbemex.CallbackData callback)=>{
			UISystem.Instance.OnLoadOK(gameObject);
			if(callback.Success){
				// A successful request can still carry a failed payment: any returnCode other than
				// the JSON string "0" shows passport_ followed by that code.
				if(!callback.data["returnCode"].Equals((JsonData)"0")){
					RenbemexSDK.ShowAlphaMsgBox("passport_"+callback.data["returnCode"].ToString());
				}else{
					RenbemexSDK.ShowAlphaMsgBox("iapSucceedTips");
					// The tracked value is the amount times the goods price; an amount of 10 at
					// price 5 tracks 50.
					MATPlugins.MATtrackAction(MATPlugins.EventID.Purchase, double.Parse(vNum) * double.Parse(data.productDefaultPrice), data.productDefaultCurrency);
				}
			}else{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
					Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
					msgbox.Init("http_io", "dialog_sclose");
				});
			}
		});
	}
	//---------------------点击易宝支付的取消------------------
	void OnYiBaoPayCancel(){
		m_yiBaoUI.SetActive (false);
	}

	/// <summary>
	/// Channel record for the local table; within this class only payChannel, pcId and
	/// PayChannelProductInfo are read.
	/// </summary>
	public class PayChanelInfo {
		public string appId;
		public string createTime;
		public string gId;
		public string payChannel;
		public List<PayChannelProductInfo> PayChannelProductInfo;
		public string payType;
		public string pcId;
		public string pcState;
		public string publicKey;
		public string secretKey;
	}

	/// <summary>
	/// Product record; GetPayChannelProduct copies price, point, id, currency and name into
	/// GoodsData, and OnBuy matches on productId.
	/// </summary>
	public class PayChannelProductInfo {
		public string gpId;
		public PayChanelInfo payChanelInfo;
		public string productCreateDate;
		public string productDefaultCurrency;
		public string productDefaultPrice;
		public string productId;
		public string productName;
		public string productPoint;
		public string productState;
		public string productType;
	}
}
