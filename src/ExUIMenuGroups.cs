/*
 * Owns the payment-channel buttons and the goods grid. ActivateMenu enables the buttons whose
 * channel occurs in the given string and numbers them in order, and AddGoods buckets GoodsData by
 * pay ID. ShowPageGoods rebuilds the grid from the bucket of the selected button. For the pay ID
 * in the static m_YiBaoPayID, each stored goods expands into one element per name in
 * m_yiBaoPayName, and GetSelectGoods reverses that expansion from the selected element index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ExUIMenuGroups : MonoBehaviour {
	
	/// <summary>
	/// Next Index handed out by ActivateMenu; it is only ever incremented, so a second activation
	/// continues the numbering.
	/// </summary>
	private int					m_n32MenuNum = 0;
	/// <summary>
	/// Holds a button Index as assigned by Init, not a position in m_ExUIMenuBtn; -1 means nothing
	/// is chosen.
	/// </summary>
	private int					m_n32SelectMenu = -1;
	/// <summary>
	/// Index of the chosen grid element; for the expanded pay ID this is the flattened element
	/// index.
	/// </summary>
	private int					m_n32SelectGoods = -1;

	public const string m_YiBaoPayChannel = "YEEPAY";
	public static string m_YiBaoPayID = null;
	public static string[] m_yiBaoPayName =  { "QQCARD","TELECOM","JIUYOU" ,
	                                           "ZHENGTU" ,"JUNNET", "UNICOM","SNDACARD",
	                                           "SOHU", "TIANHONG","TIANXIA" ,
	                                           "WANMEI" ,"NETEASE", "SZX" ,
	                                           "YPCARD" ,"ZONGYOU"
	};
	
	public ExUIMenuBtn[] 	m_ExUIMenuBtn;
	
	public UIGrid			m_GridMenuBtns;
	
	public UIGrid			m_GridGoods;

	/// <summary>
	/// Goods lists keyed by pay ID in insertion order; ShowPageGoods turns that order into each
	/// goods' index.
	/// </summary>
	Dictionary<string,List<GoodsData>> m_DicGoods = new Dictionary<string, List<GoodsData>>();
	

	void Awake(){
		ClearUI();
		for(int i = 0 ; i < m_ExUIMenuBtn.Length ; i++){
			m_ExUIMenuBtn[i].gameObject.SetActive(false);
		}

		if(m_ExUIMenuBtn.Length > 0){
			m_n32SelectMenu = -1;
			m_n32SelectGoods = -1;
		}
	}
	
	// Use this for initialization
	public void ActivateMenu (string channel,string payID) {
		
		for(int i = 0 ; i < m_ExUIMenuBtn.Length ; i++)
		{
			// Substring test, so a button matches when its channel occurs anywhere in the passed
			// string; an empty PayChannel matches every call.
			var index = channel.IndexOf(m_ExUIMenuBtn[i].PayChannel);
			if(index != -1)
			{
				m_ExUIMenuBtn[i].gameObject.name = m_n32MenuNum.ToString() + channel ;
				m_ExUIMenuBtn[i].gameObject.SetActive(true);
				m_ExUIMenuBtn[i].Init(m_n32MenuNum,payID);
				
				// Only an unset selection is filled, so a caller that sets SelectMenu before
				// activating keeps its value.
				if(m_n32SelectMenu == -1){
					m_n32SelectMenu = m_n32MenuNum;
				}
				
				m_n32MenuNum ++;
			}
		}
	}
	
	public void Reposition(){
		m_GridMenuBtns.repositionNow = true;
	}
	
	public void AddGoods(GoodsData goods){
			if(m_DicGoods.ContainsKey(goods.payID))
			{
					m_DicGoods[goods.payID].Add(goods);
			}else{
					List<GoodsData> newGoodsList = new List<GoodsData>();
					newGoodsList.Add(goods);
					m_DicGoods.Add(goods.payID,newGoodsList);
			}
	}
	
	private void ClearUI(){
			// Requires a UIDraggablePanel on the grid's parent whenever old elements exist,
			// because its scroll is reset first.
			if(m_GridGoods.transform.childCount > 0)
			{
					UIDraggablePanel panel = m_GridGoods.transform.parent.GetComponent<UIDraggablePanel>();
					panel.ResetPosition();				
			}
			
			for(int i = 0 ; i < m_GridGoods.transform.childCount ; i++){
				Destroy(m_GridGoods.transform.GetChild(i).gameObject);
			}
			// Destroy takes effect at the end of the frame, so the children are also detached now
			// and the grid stops laying them out at once.
			m_GridGoods.transform.DetachChildren();
	}
	
	private void ClearGoodsData(){
			m_DicGoods.Clear();
	}
	
	/// <summary>
	/// Drops the cached goods for one pay ID, so refilling the bucket does not append duplicates to
	/// the old list.
	/// </summary>
	public void ClearMenu(string payID){
			if(m_DicGoods.ContainsKey(payID))
			{
				m_DicGoods.Remove(payID);
			}
	}
	
	public int SelectMenu{
		
		set{
			
			m_n32SelectMenu = value;
			
		}
		
		get{
			return m_n32SelectMenu;
		}
	}

	public void ShowNowPageGoods(){
			ShowPageGoods(SelectMenu);
	}
	
	private void ShowPageGoods(int index){
			
		 	// Rejects negative values and values not below the button count; the button carrying
		 	// that Index is then found by search.
		 	if(index < 0 || index >= m_ExUIMenuBtn.Length){
												return;
			}
			
			ClearUI();
			
			m_n32SelectMenu = index;
			// Rebuilding the grid discards any earlier goods selection.
			m_n32SelectGoods = -1;
			
			int goodsIndex = -1;
			for(int i = 0 ; i < m_ExUIMenuBtn.Length ; i++){
					if(m_ExUIMenuBtn[i].Index == index){
							goodsIndex = i;
							break;
					}
			}
			
			if(goodsIndex == -1){
				return;
			}
			
			string payID = m_ExUIMenuBtn[goodsIndex].PayID;
	
			if(m_DicGoods.ContainsKey(payID))
			{
					List<GoodsData> goodsList = m_DicGoods[payID];
					for(int i = 0 ; i < goodsList.Count ; i++)
					{
						GoodsData goods = goodsList[i];
						// Each goods is renumbered by its list position, which is what
						// m_n32SelectGoods later refers to.
						goods.index = i ;
						if(payID == m_YiBaoPayID){
							yiBaoAddGoods(i, goodsIndex, goods);
							continue;
						}
						GameObject go = m_ExUIMenuBtn[goodsIndex].CreateElement(goods);
						go.transform.parent = m_GridGoods.transform;
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.name = goods.index.ToString() + "_Goods";
					}
					m_GridGoods.repositionNow = true;
			}
			// Runs even when no goods are cached, so the button sprites still follow the new
			// selection.
			RefreshMenuBtns(index);
	}
	
	public void RefreshMenuBtns(int index){
			for(int i = 0 ; i < m_ExUIMenuBtn.Length ; i++){
				
				m_ExUIMenuBtn[i].SetMenuSelect(index);
			}
	}
	
	//增加对应个数的订单
	void yiBaoAddGoods(int n, int btnIndex, GoodsData data){
		for (int i = 0; i < m_yiBaoPayName.Length; i++) {
			GoodsData goods = new GoodsData ();
			// Flattened index: with the 15 names, goods at list position 2 yields elements 30 to
			// 44, and GetSelectGoods divides and takes the remainder to get back position and
			// name.
			goods.index = i + n * m_yiBaoPayName.Length;
			goods.productName = m_yiBaoPayName [i];
			goods.payID = data.payID;
			goods.productDefaultCurrency = data.productDefaultCurrency;
			goods.productDefaultPrice = data.productDefaultPrice;
			goods.productId = data.productId;
			goods.productPoint = data.productPoint;
			GameObject go = m_ExUIMenuBtn [btnIndex].CreateElement (goods);
			go.transform.parent = m_GridGoods.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.name = goods.index.ToString () + "_Goods";
		}
	}

	private void OnClickRechargeGoods(int index){
		// Broadcasts the clicked element index to every object under the goods grid before
		// recording it as the selection.
		m_GridGoods.gameObject.BroadcastMessage("OnSelectRechargeGoods",index,SendMessageOptions.DontRequireReceiver);
		m_n32SelectGoods = index;
	}
	
	/// <summary>
	/// Linear search from a button Index to that button's pay ID; null when no button carries the
	/// Index.
	/// </summary>
	public string GetMenuPayID(int index){
		int btnIndex = -1;
		
		for(int i = 0 ; i < m_ExUIMenuBtn.Length ; i++){
			if(m_ExUIMenuBtn[i].Index == index){
				btnIndex = i;
				break;
			}
		}
		
		if(btnIndex == -1){
				return null;
		}
		
		if(btnIndex >= 0 && btnIndex < m_ExUIMenuBtn.Length){
			return m_ExUIMenuBtn[btnIndex].PayID;
		}
		
		return null;
	}
	
	//增加获取渠道的方法为了支付宝支付
	public string GetMenuPayChannel(int index){

		// Same search as GetMenuPayID, returning the button's channel string instead.
		int btnIndex = -1;

		for(int i = 0 ; i < m_ExUIMenuBtn.Length ; i++){
			if(m_ExUIMenuBtn[i].Index == index){
				btnIndex = i;
				break;
			}
		}

		if(btnIndex == -1){
			return null;
		}

		if(btnIndex >= 0 && btnIndex < m_ExUIMenuBtn.Length){
			return m_ExUIMenuBtn[btnIndex].PayChannel;
		}
		return null;
	}

	public GoodsData GetSelectGoods(){
		string menuPayID = GetMenuPayID (m_n32SelectMenu);
		if(!string.IsNullOrEmpty(menuPayID)){
			if(!string.IsNullOrEmpty(m_YiBaoPayID)  && menuPayID == m_YiBaoPayID){//易宝支付
				// Example with 15 names: element 32 gives list position 32 / 15 = 2 and name 32 %
				// 15 = 2, the third name.
				int index = m_n32SelectGoods / m_yiBaoPayName.Length;
				int banknameIndex = m_n32SelectGoods % m_yiBaoPayName.Length;
				if(m_n32SelectGoods >= 0 && index < m_DicGoods[menuPayID].Count){
					GoodsData goods = m_DicGoods[menuPayID][index];
					// Returns a new copy carrying the chosen name, leaving the stored goods
					// unchanged; index keeps the list position, not the flattened value.
					return new GoodsData () { index = goods.index,
						productName = m_yiBaoPayName[banknameIndex],
						payID = goods.payID,
						productDefaultCurrency = goods.productDefaultCurrency,
						productDefaultPrice = goods.productDefaultPrice,
						productId = goods.productId,
						productPoint = goods.productPoint};
				}
			}else{
				// Other pay IDs use the goods index directly as a list position.
				if(m_n32SelectGoods >= 0 && m_n32SelectGoods < m_DicGoods[menuPayID].Count){
						return m_DicGoods[menuPayID][m_n32SelectGoods];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// True only when the selected button's pay ID equals a non-empty m_YiBaoPayID.
	/// </summary>
	public bool IsYiBaoPay(){
		string menuPayID = GetMenuPayID (m_n32SelectMenu);
		if(!string.IsNullOrEmpty(menuPayID) && !string.IsNullOrEmpty(m_YiBaoPayID) && menuPayID == m_YiBaoPayID)
						return true;
		return false;
	}
}
