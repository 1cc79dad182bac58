using UnityEngine;

public class UIStoreContinueBuy : MonoBehaviour {
    private string m_strGoodsID;

    public GameObject       m_StoreCard;
    public UIDraggablePanel m_UIDraggablePanel;
    public UIGrid           m_UIGrid;

    private string m_strSelectID;

    private string m_strCardIDs;
    private string m_strFragIDs;

    private int m_n32CutCoins;
    private int m_n32CutCash;
    private int m_n32CutTicket;

    public UILabel m_labelCoins;
    public UILabel m_labelCash;
    public UILabel m_labelTicket;

    private UIStore m_UIStore;

    void OnLoad(UISystem.LoadOperation op)
    {
        m_labelCoins.text = UserData.Instance.Info.Coins.ToString ();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString ();
        m_labelTicket.text = UserData.Instance.Info.Ticket.ToString ();
    }

    /// <summary>
    /// Shows the cards won by a purchase and lets the player buy the same goods again at the stored
    /// prices. SetCards receives the store, the goods id and the per-currency amounts, then builds
    /// the card list. NetSBuy checks each positive amount against the balance and sends the same
    /// buy request. On success NetRBuy deducts the amounts, bumps the store's purchase count and
    /// either rebuilds the list or, unless the store's Skip is set, first shows the detail view.
    /// ShowBlogMsg opens a share message box for cards with four or more stars.
    /// </summary>
    public void SetCards( UIStore store, string strCards ,string strFrags, string id,int coins, int cash, int ticket )
    {
        m_UIStore = store;
        m_strGoodsID = id;

        // These are the base prices from the store's Goods. The checks in NetSBuy compare the
        // balance against these alone and do not add Add times Count.
        m_n32CutCoins = coins;
        m_n32CutCash = cash;
        m_n32CutTicket = ticket;
        
        m_strCardIDs = strCards;
        m_strFragIDs = strFrags;
        UpdateCardList(strCards, strFrags);
        ShowBlogMsg(strCards);
    }

    void UpdateCardList( string strCards, string strFrags)
    {
        for (int i = 0; i < m_UIGrid.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so DetachChildren is needed to keep
            // the old items out of the Reposition below.
            Destroy(m_UIGrid.transform.GetChild( i ).gameObject);
        }
        m_UIGrid.transform.DetachChildren();

        // Whole cards are sorted by SoftCards. Fragments are added after them in the order the
        // '_'-separated string gives.
        string[] arrStrCards = SoftCards(strCards);

        for (int i = 0; i < arrStrCards.Length; i++)
        {
            GameObject goStoreCard = Instantiate( m_StoreCard ) as GameObject;
            goStoreCard.transform.parent = m_UIGrid.transform;
            goStoreCard.transform.localPosition = Vector3.zero;
            goStoreCard.transform.localScale = Vector3.one;

            StoreCard storeCard = goStoreCard.GetComponent<StoreCard>();
            storeCard.SetCardID(arrStrCards[i]);
        }

        if ( !string.IsNullOrEmpty(strFrags) )
        {
            string[] arrString = strFrags.Split('_');
            for (int i = 0; i < arrString.Length; i++)
            {
                GameObject goStoreCard = Instantiate(m_StoreCard) as GameObject;
                goStoreCard.transform.parent = m_UIGrid.transform;
                goStoreCard.transform.localPosition = Vector3.zero;
                goStoreCard.transform.localScale = Vector3.one;

                StoreCard storeCard = goStoreCard.GetComponent<StoreCard>();
                storeCard.SetCardID(arrString[i], true);
            }
        }

        // Scrolls back to the start and lays out the grid at once rather than waiting for the next
        // update.
        m_UIDraggablePanel.ResetPosition();
        m_UIGrid.repositionNow = true;
        m_UIGrid.Reposition();
    }

    void NetSBuy()
    {
        // Each check runs only for a currency with a positive amount, so a purchase priced in one
        // currency ignores the other balances.
        if (m_n32CutCoins > 0 && UserData.Instance.Info.Coins < m_n32CutCoins)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox> ();
                msgBox.Init ("没有足够的金币", null);
            });    
            return;
        }

        if (m_n32CutCash > 0 && UserData.Instance.Info.Cash < m_n32CutCash)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Cancel_Buy_MsgBox", delegate(GameObject layer) {
                Cancel_Buy_MsgBox msgBox = layer.GetComponent<Cancel_Buy_MsgBox> ();
                msgBox.Init ("没有足够的游戏币");
            });    
            return;
        }

        if (m_n32CutTicket > 0 && UserData.Instance.Info.Ticket < m_n32CutTicket)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox> ();
                msgBox.Init ("你还没有魔幻劵", "dialog_sclose");
            });    
            return;
        }		
        
        // Shows loading until NetRBuy calls OnLoadOK.
        UISystem.Instance.ShowLoading(gameObject);
		WWWForm form = new WWWForm ();
        form.AddField("GoodsId", m_strGoodsID);
        form.AddField("Chip", "1");
		HttpClient.Instance.Request ("shop.php?do=Buy", form, NetRBuy);
	}

    void NetRBuy( Response ret )
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if ( ret.Success )
        {
            DebugLog.Log(ret.Body.ToJson());
            UserData.Instance.Info.Coins -= m_n32CutCoins;
            UserData.Instance.Info.Cash -= m_n32CutCash;
            UserData.Instance.Info.Ticket -= m_n32CutTicket;

            m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
            m_labelCash.text = UserData.Instance.Info.Cash.ToString();
            m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
            m_UIStore.AddBuyGoodsCount(m_strGoodsID);

            m_strCardIDs = (string)ret.Data;
            // Cleared before reading "chips", so a reply without fragments shows none.
            m_strFragIDs = null;
            if (ret.Body.Contains("chips"))
            {
                m_strFragIDs = ret.Body["chips"].ToString();
            }

            if ( m_UIStore.Skip )
            {
                UpdateCardList(m_strCardIDs, m_strFragIDs);
                ShowBlogMsg(m_strCardIDs);
            }
            else
            {
                // This call passes no fragment ids. The callback still rebuilds the list with
                // m_strFragIDs.
                TiptopCardDetails.CreateBaseCards(m_strCardIDs, true, OnGUIEndShowCards);
            }
        }
        else
        {
            // A failed purchase closes this layer.
            OnGUIRetrun();
        }
    }

    void OnGUIEndShowCards(string id, int btnid)
    {
        // Button 3 sets Skip on the store, so later purchases from here rebuild the list without
        // the detail view.
        if (btnid == 3)
        {
            m_UIStore.Skip = true;
        }
        UpdateCardList(m_strCardIDs, m_strFragIDs);
        ShowBlogMsg(m_strCardIDs);
    }


    void OnGUIContinueBuy()
    {
        NetSBuy();
	}

	void OnGUIRetrun()
	{
		UISystem.Instance.Backward (gameObject);
	}

    /// <summary>
    /// Same as OnGUIRetrun, but takes the int that message-box callbacks pass.
    /// </summary>
    void OnGUIBtnRetrun(int ret)
    {
        UISystem.Instance.Backward(gameObject);
    }

    void ShowBlogMsg(string strCards)
    {

        // Empty or null input shows nothing.
        if ( string.IsNullOrEmpty(strCards) )
        {
            return;
        }

        string[] arrStrCards = strCards.Split('_');
        for ( int i = 0; i < arrStrCards.Length; i++ )
        {
            CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(arrStrCards[i]);
            // 橙色
            if ( info.Star >= 4 )
            {
                // On the UC platform the method returns at the first card with four or more stars,
                // so no box appears for any card. On other platforms one box opens per such card.
                if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
                {
                    return;
                }
                UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High
                , delegate(GameObject layer) {
                    SoftBlogMsgBox msgBox = layer.GetComponent<SoftBlogMsgBox>();
                    // The box is filled with the card's star level, the card name and the player's
                    // invite code.
                    msgBox.Init("Push_weibo2", new string[]{info.StarLv, info.CardName, UserData.Instance.Info.InviteCode});

                });
            }
        }
    }

    // 按品质分类
    string[] SoftCards(string strCard)
    {
        // One id or an empty string is returned unsplit by sorting. Otherwise each id's CardInfo
        // goes into a SortList ordered by CardInfo.ComparerByStar, and the array is overwritten
        // with the ids in the order the list gives. "a_b_c" becomes three ids reordered by star.
        string[] arrStrCards = strCard.Split('_');
        if ( arrStrCards.Length <= 1)
        {
            return arrStrCards;
        }
        SortList<CardInfo> sortList = new SortList<CardInfo>(new CardInfo.ComparerByStar());

        for (int j = 0; j < arrStrCards.Length; j++)
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(arrStrCards[j]);
            sortList.Add(cardInfo);
        }
        CardInfo[] infos = sortList.ToArray();
        for (int j = 0; j < arrStrCards.Length; j++)
        {
            arrStrCards[j] = infos[j].CardId;
        }
        return arrStrCards;
    }
}
