/*
 * Runs the card store screen: it fetches the goods list, builds one UIStoreElement per item,
 * checks balances and sends purchase requests. OnLoad triggers the goods request, and NetRGetGoods
 * fills m_dictGoods and the grid. A click on an element stores m_strSelectID and runs OnGUIBuy.
 * OnGUIBuy may pass through a confirmation box or gesture animation before NetSBuy. NetSBuy
 * records the amounts to deduct, and NetRBuy applies them only on success. NetRBuy then shows the
 * won cards in the detail view or in the UIStoreContinueBuy layer, which reuses Skip and
 * AddBuyGoodsCount.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class UIStore : MonoBehaviour
{
    /// <summary>
    /// Wraps one JsonData goods record and reads each field on every access. The int properties
    /// throw if a field is missing or not an integer.
    /// </summary>
    public class Goods
    {
        JsonData m_jsonData;

        public Goods( JsonData data)
        {
            m_jsonData = data;
        }

        public string GoodsId
        {
            get
            {
                return m_jsonData["GoodsId"].ToString ();
            }
        }

        public string Name
        {
            get
            {
                return m_jsonData["Name"].ToString();
            }
        }

        public string Content
        {
            get
            {
                return m_jsonData["Content"].ToString();
            }
        }

        public string ExtraContent
        {
            get
            {
                // ExtraContent is optional and reads as empty when absent, unlike the other
                // fields.
                if (m_jsonData.Contains("ExtraContent"))
                {
                    return m_jsonData["ExtraContent"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public int Coins
        {
            get
            {
                return int.Parse(m_jsonData["Coins"].ToString());
            }
        }

        public int Cash
        {
            get
            {
                return int.Parse(m_jsonData["Cash"].ToString());
            }
        }

        public int Ticket
        {
            get
            {
                return int.Parse(m_jsonData["Ticket"].ToString());
            }
        }

        public int Count
        {
            get
            {
                return int.Parse(m_jsonData["Count"].ToString());
            }
            set
            {
                // Written back as a string so the getter's int.Parse round-trips, for example
                // Count 2 plus one becomes "3".
                m_jsonData["Count"] = value.ToString();
            }
        }

        public int Add
        {
            get
            {
                return int.Parse(m_jsonData["Add"].ToString());
            }
        }

    }

    /// <summary>
    /// Keyed by GoodsId; the same keys index m_dictGoodsElement.
    /// </summary>
    Dictionary<string, Goods> m_dictGoods = new Dictionary<string, Goods>();
    Dictionary<string, UIStoreElement> m_dictGoodsElement = new Dictionary<string, UIStoreElement>();

    public UILabel m_labelCoins;
    public UILabel m_labelCash;
    public UILabel m_labelTicket;


    public GameObject m_GoodsElement;
    public UIGrid m_UIGrid;

    private GameObject m_pobjGesture = null;

    private string m_strSelectID;


    string m_strCardIDs;
    string m_strFragIDs;

    int m_n32CutCoins;
    int m_n32CutCash;
    int m_n32CutTicket;

    /// <summary>
    /// When true, purchase results go straight to the continue-buy layer instead of the card detail
    /// view. It is set by button 3 of that view and read by UIStoreContinueBuy.
    /// </summary>
    bool m_bSkip;

    public bool Skip
    {
        get
        {
            return m_bSkip;
        }
        set
        {
            m_bSkip = value;
        }
    }

    public GameObject   m_ObjInter;

    void OnLoad(UISystem.LoadOperation op)
    {
        // Keeps the layer in its loading state until NetRGetGoods calls OnLoadOK.
        op.bInLoading = true;

        m_labelCoins.text = UserData.Instance.Info.Coins.ToString ();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString ();
        m_labelTicket.text = UserData.Instance.Info.Ticket.ToString ();
        
        m_ObjInter.SetActive( false );
        NetSGetGoods();
    }

    void OnRefresh(UISystem.LoadOperation op)
    {
        m_labelCoins.text = UserData.Instance.Info.Coins.ToString ();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString ();
        m_labelTicket.text = UserData.Instance.Info.Ticket.ToString ();
    }

    void NetSGetGoods()
    {
        HttpClient.Instance.Request ("shop.php?do=GetGoods", null, NetRGetGoods);
    }

    void NetRGetGoods(Response ret)
    {
        // Loading ends before the result is checked, so failures also release it. A network error
        // or an unsuccessful reply then leaves the screen.
        UISystem.Instance.OnLoadOK(gameObject);

        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        if (ret.Success)
        {
            m_dictGoods.Clear ();
            for (int i = 0; i < ret.Data.Count; i++)
            {
                Goods goods = new Goods (ret.Data[i]);

                // Only goods whose numeric id is 3 or less are kept; a non-numeric id makes
                // int.Parse throw. A repeated id makes Dictionary.Add throw.
                if (int.Parse(goods.GoodsId)  <= 3)
                {
                    m_dictGoods.Add (goods.GoodsId, goods);
                }
            }
            AddGoods ();
        }
    }

    void AddGoods()
    {
        m_dictGoodsElement.Clear ();
        foreach (string key in m_dictGoods.Keys)
        {
            GameObject go = Instantiate(m_GoodsElement) as GameObject;
            // Re-parenting keeps the world transform, so position and scale are reset to match the
            // grid's local space.
            go.transform.parent =  m_UIGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            Goods goods = m_dictGoods[key];

            UIStoreElement element = go.GetComponent<UIStoreElement>();
            element.SetGoods (goods);

            m_dictGoodsElement.Add (key, element);
        }
        // Asks the grid to lay out the new children on its next update.
        m_UIGrid.repositionNow = true;
    }

    void OnStoreElementClick(string id)
    {
        m_strSelectID = id;
        OnGUIBuy();
    }

    private void OnGUIBuy()
    {
		// Reached only through OnStoreElementClick, which sets the id first; the id must also be a
		// key of m_dictGoods.
		if ( string.IsNullOrEmpty(m_strSelectID ))
		{
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer){
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init ("请先选择商品", null);
            });
			
			return;
		}

        // The currency is the first positive price among Coins, Cash and Ticket, in that order;
        // goods with all three at zero do nothing. The required balance is the base price plus Add
        // times Count. With Coins 100, Add 20 and Count 2 the player needs 140. NetSBuy records
        // only the base price as the amount to deduct.
        if (m_dictGoods[m_strSelectID].Coins > 0)
        {
            if (UserData.Instance.Info.Coins < m_dictGoods[m_strSelectID].Coins + m_dictGoods[m_strSelectID].Add * m_dictGoods[m_strSelectID].Count)
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init ("没有足够的金币", null);
                });
                return;
            }
            else
            {
                NetSBuy(m_dictGoods[m_strSelectID].GoodsId, m_dictGoods[m_strSelectID].Coins, 0, 0);
            }
        }
        else if (m_dictGoods[m_strSelectID].Cash > 0)
        {
            if (UserData.Instance.Info.Cash < m_dictGoods[m_strSelectID].Cash + m_dictGoods[m_strSelectID].Add * m_dictGoods[m_strSelectID].Count)
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Cancel_Buy_MsgBox", delegate(GameObject layer) {
                    Cancel_Buy_MsgBox msgBox = layer.GetComponent<Cancel_Buy_MsgBox> ();
                    msgBox.Init ("没有足够的游戏币");
                    msgBox.SetCallback(RejectRecharge);
                });
                return;
            }
            else
            {

                // Cash purchases skip the confirmation box by calling the confirm handler directly
                // with 1.
                RejectBuyCash(1);
            }
        }
        else if (m_dictGoods[m_strSelectID].Ticket > 0)
        {
            if (UserData.Instance.Info.Ticket < m_dictGoods[m_strSelectID].Ticket + m_dictGoods[m_strSelectID].Add * m_dictGoods[m_strSelectID].Count)
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox> ();
                    msgBox.Init ("你还没有魔幻劵", "dialog_sclose");
                    msgBox.SetCallback(RejectRecharge);
                });
                return;
            }
            else
            {
                // Ticket purchases ask for confirmation first; RejectBuyTicket receives the button
                // result.
                UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer) {
                    Agree_Cancel_MsgBox msgBox = layer.GetComponent<Agree_Cancel_MsgBox> ();
                    msgBox.Init ("确认购买魔幻卡");
                    msgBox.SetCallback(RejectBuyTicket);
                });
            }
        }
    }

    void RejectRecharge( int ret )
    {
        // Callback of the shortage boxes; a result of 1 does nothing here and any other value is
        // only logged.
        if (ret == 1)
        {
             
        }
        else
        {
            DebugLog.Log("Recharge---------0");
        }
    }

    void RejectBuyCash( int ret )
    {
        if (ret == 1)
        {
            // On 1, loads and plays the gesture prefab under this store. The buy request is sent
            // only when the animation's completion callback runs, after the prefab is destroyed.
            // m_pobjGesture is shared with RejectBuyTicket.
            ResourceSystem.Load("GUI/Store/Gesture", delegate(UnityEngine.Object prefab)
            {
                m_pobjGesture = Instantiate(prefab) as GameObject;
                m_pobjGesture.transform.parent = transform;
                m_pobjGesture.transform.localScale = Vector3.one;
                m_pobjGesture.transform.localPosition = new Vector3(0, 0, -100);
                m_pobjGesture.GetComponent<GestureEffect>().StartShow(delegate()
                {
                    Destroy(m_pobjGesture);
                    m_pobjGesture = null;
                    // Only the cash price is recorded for deduction.
                    NetSBuy(m_dictGoods[m_strSelectID].GoodsId, 0, m_dictGoods[m_strSelectID].Cash, 0);
                });
            });
        }
        else
        {
            DebugLog.Log("buy---------0");
        }
    }

    void RejectBuyTicket(int ret)
    {
        if (ret == 1)
        {
            ResourceSystem.Load("GUI/Store/Gesture", delegate(UnityEngine.Object prefab)
            {
                m_pobjGesture = Instantiate(prefab) as GameObject;
                m_pobjGesture.transform.parent = transform;
                m_pobjGesture.transform.localScale = Vector3.one;
                m_pobjGesture.transform.localPosition = new Vector3(0, 0, -100);
                m_pobjGesture.GetComponent<GestureEffect>().StartShow(delegate()
                {
                    Destroy(m_pobjGesture);
                    m_pobjGesture = null;
                    // Only the ticket price is recorded for deduction.
                    NetSBuy(m_dictGoods[m_strSelectID].GoodsId, 0, 0, m_dictGoods[m_strSelectID].Ticket);
                });
            });
        }
        else
        {
            DebugLog.Log("Ticket---------0");
        }
                
    }

    void NetSBuy(string id, int coins, int cash, int ticket)
    {
        // Held until NetRBuy, which subtracts them only when the server reports success.
        m_n32CutCoins = coins;
        m_n32CutCash = cash;
        m_n32CutTicket = ticket;

        WWWForm form = new WWWForm ();
        form.AddField ("GoodsId", id);
        form.AddField("Chip", "1");

        HttpClient.Instance.Request ("shop.php?do=Buy", form, NetRBuy);
    }

    void NetRBuy( Response ret )
    {
        if ( ret.Success )
        {
            DebugLog.Log(ret.Body.ToJson());
            // The deduction uses the amounts stored by the last NetSBuy, so a second request
            // before this reply would overwrite them.
            UserData.Instance.Info.Coins -= m_n32CutCoins;
            UserData.Instance.Info.Cash -= m_n32CutCash;
            UserData.Instance.Info.Ticket -= m_n32CutTicket;

            m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
            m_labelCash.text = UserData.Instance.Info.Cash.ToString();
            m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
            AddBuyGoodsCount(m_strSelectID);

            // ret.Data is cast to the card id string that UIStoreContinueBuy splits on '_'.
            // Fragment ids are replaced only when "chips" is present; otherwise the previous value
            // stays.
            m_strCardIDs = (string)ret.Data;
            if ( ret.Body.Contains( "chips" ) )
            {
                m_strFragIDs = ret.Body["chips"].ToString();
            }
            if ( m_bSkip )
            {
                UISystem.Instance.CreateLayer("Store/UIStoreContinueBuy", delegate(GameObject layer)
                {
                    UIStoreContinueBuy instance = layer.GetComponent<UIStoreContinueBuy>();
                    Goods goods = m_dictGoods[m_strSelectID];
                    instance.SetCards( this, m_strCardIDs ,m_strFragIDs, goods.GoodsId, goods.Coins, goods.Cash, goods.Ticket);
                });
            }
            else
            {
                // Without Skip, the cards are shown in the detail view, and OnGUIEndShowCards then
                // opens the continue-buy layer.
                TiptopCardDetails.CreateBaseCards( m_strCardIDs , m_strFragIDs , true, OnGUIEndShowCards );
            }
        }
    }

    public void AddBuyGoodsCount( string id )
    {
        // Raising Count raises the balance OnGUIBuy requires next time. The update is broadcast to
        // child elements, and children without an OnUpdateGoods handler are ignored.
        if (m_dictGoods.ContainsKey(id))
        {
            Goods goods = m_dictGoods[m_strSelectID];
            goods.Count++;
            m_dictGoods[m_strSelectID] = goods;

            gameObject.BroadcastMessage("OnUpdateGoods", goods, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnGUIRecharge()
    {
        PayCenter.Open();
    }

    void OnGUIFragment()
    {
        UISystem.Instance.CreateLayer( "Store/MagicCardFragment" );
    }

    void OnGUIRetrun()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnGUIEndShowCards(string id , int btnid)
    {
        // Button 3 turns on Skip for later purchases; the continue-buy layer opens for any button.
        if ( btnid == 3 )
        {
            m_bSkip = true;
        }
        UISystem.Instance.CreateLayer("Store/UIStoreContinueBuy", delegate(GameObject layer)
        {
            UIStoreContinueBuy instance = layer.GetComponent<UIStoreContinueBuy>();
            Goods goods = m_dictGoods[m_strSelectID];
            instance.SetCards(this, m_strCardIDs, m_strFragIDs, goods.GoodsId, goods.Coins, goods.Cash, goods.Ticket);
        });
    }

    public void GiftCode()
    { 
    }
}
