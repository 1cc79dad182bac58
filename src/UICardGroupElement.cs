/*
 * Shows one card slot in a deck-building screen, with three visual states: locked (lock object
 * shown), unlocked but empty (empty background shown) and equipped (card name, level, attack, HP,
 * quality, race and image shown). setLock and SetEmptyCard switch between the first two states.
 * setCardID fills or clears the slot from the user's owned-card data and the card definition
 * table. A click on an equipped slot opens a card-details popup and can notify a parent component.
 */
using UnityEngine;
using System;

public class UICardGroupElement : MonoBehaviour
{
    public GameObject m_objCardLock;
    public GameObject m_objCardUnLock;
    public UITexture m_uitexCardTex;
    public UILabel m_labelNextLevel;
    public CardQualityManager m_CardQualityManager;
    public UISprite m_usRace;
    public StringIDLabel m_labelName;
    public UILabel m_labelAttack;
    public UILabel m_labelHP;
    public UILabel m_labelLevel;
	public UISprite m_sprEmptyBk;
	
    /// <summary>
    /// The assigned card id, or null while locked or empty; the texture callback compares against
    /// it to discard late images.
    /// </summary>
    private string m_n32ID = null;
    /// <summary>
    /// Stays -1 until a parent assigns the slot's index.
    /// </summary>
    private int m_n32Pos = -1;
    private bool m_bEquipRune = false;
    /// <summary>
    /// Slots start locked, so setCardID first clears the lock state.
    /// </summary>
    private bool m_bIsLock = true;

    public void setLock(bool bLock)
    {
        m_bIsLock = bLock;
        m_objCardLock.SetActive(true);
        m_objCardUnLock.SetActive(false);
        m_labelNextLevel.gameObject.SetActive(false);
		m_sprEmptyBk.gameObject.SetActive(false);
        m_bEquipRune = false;
        m_n32ID = null;
    }

	public void SetEmptyCard()
	{
		m_bIsLock = false;
        m_bEquipRune = false;
        m_n32ID = null;
		m_objCardLock.SetActive(false);
    	m_objCardUnLock.SetActive(false);
		m_sprEmptyBk.gameObject.SetActive(true);
	}

    public void SetNextLevel(int level)
    {
        m_labelNextLevel.gameObject.SetActive(true);
        m_labelNextLevel.text = "Lv." + level.ToString();
    }

    public void setCardID(string id)
    {
        if (m_bIsLock)
        {
            // setLock(false) clears the flag but also hides the next-level label and empty
            // background; the steps below then set the final visuals.
            setLock(false);
        }

        // An empty id shows the lock object again but leaves m_bIsLock false, so EquipCard still
        // treats the slot as free.
        if (String.IsNullOrEmpty(id))
        {
            m_objCardLock.SetActive(true);
            m_objCardUnLock.SetActive(false);
            m_labelNextLevel.gameObject.SetActive(false);
            m_bEquipRune = false;
            m_n32ID = null;
            return;
        }
        m_objCardLock.SetActive(false);
        m_objCardUnLock.SetActive(true);
        m_bEquipRune = true;
        m_n32ID = id;
		m_sprEmptyBk.gameObject.SetActive(false);
        UserCardInfo cardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_n32ID.ToString());
        // No owned-card record: the labels and texture keep whatever the slot showed before.
        if (cardInfo == null)
        {
            return;
        }
        CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId);
        if (card != null)
        {
            m_labelName.text = card.CardName;
            m_labelLevel.text = cardInfo.Level.ToString();
            // The card level is used directly as the array index, so level 3 reads AttackArray[3]
            // and HpArray[3]; each array needs an entry for every reachable level.
            m_labelAttack.text = card.AttackArray[cardInfo.Level].ToString();
            m_labelHP.text = card.HpArray[cardInfo.Level].ToString();
            m_CardQualityManager.setCardQuality(card.Star, CardQualityManager.IconSize.Small);
            m_usRace.spriteName = CardDataBase.GetCardRace(card.Race, false);
            
            // The texture arrives through a callback; if the slot was reassigned before it fires,
            // the late image is dropped.
            ResourceSystem.Load(Common.GetCardImgPath(card.CardId), delegate(UnityEngine.Object asset) {  
				if (m_n32ID == id)
					m_uitexCardTex.mainTexture = asset as Texture;
        	});
        }
        else
        {
            // Missing card definition: the display is reset to zeros and blanks instead of showing
            // stale data.
            Debug.LogWarning("cardInfo not find : " + cardInfo.CardId);
            m_uitexCardTex.mainTexture = null;
            m_labelName.text = string.Empty;
            m_labelLevel.text = "0";
            m_labelAttack.text = "0";
            m_labelHP.text = "0";

            m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Small);

            m_usRace.spriteName = string.Empty;
        }
    }

    void OnClick()
    {
        // Only equipped slots open the details popup.
        if (!string.IsNullOrEmpty(m_n32ID))
        {
            TiptopCardDetails.CreateCardID(m_n32ID, "round_peizhikapai", "round_queding", 
				delegate(string id, int btnid) {
				    if (btnid == 0)
				    {
				        // Button 0 asks a parent to show the group setup; with RequireReceiver,
				        // Unity logs an error if no ancestor handles the message.
				        SendMessageUpwards("OnGUIShowGroupSet", SendMessageOptions.RequireReceiver);
					}
        	});
        }
    }

    public string CardID { get { return m_n32ID; } }

    public int Pos { get { return m_n32Pos; } set { m_n32Pos = value; } }
    public bool IsEquipRune { get { return m_bEquipRune; } }
    public bool IsLock { get { return m_bIsLock; } }
}
