/*
 * Shows one card or card fragment in a purchase result list. It fills the name, attack, first HP
 * value, wait time, quality stars and race from the CardDataBase entry for an id. The head picture
 * is loaded asynchronously and assigned when the load callback runs. A click opens the fragment or
 * the card detail view, depending on how the card was last set.
 */
using UnityEngine;

public class StoreCard : MonoBehaviour
{
    private string m_strID;

    public UITexture m_texHeaderPic;
    public StringIDLabel m_labelRace;
    public UILabel m_labelAtk;
    public UILabel m_labelHp;
    public UILabel m_labelName;
    public UILabel m_labelTimeWait;
    public CardQualityManager m_cardQualityManager;

	public StringIDLabel m_labelTxt1;

    public GameObject m_objFrag;

    private bool m_isFrag;


    void Awake()
    {
		m_labelTxt1.stringID = "种族:";
    }

    public void SetCardID( string id )
    {
        // Same as passing false, so the item is shown as a whole card.
        SetCardID(id, false);
    }

    public void SetCardID(string id, bool isFrag)
    {
        // Stored before the lookup, so a later click opens this id even when an unknown id makes
        // the method return early.
        m_strID = id;

        CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);

        if ( null == cardInfo )
        {
            return;
        }
        if (isFrag)
        {
            m_labelName.text = cardInfo.CardName + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("chip");
        }
        else
        {
            m_labelName.text = cardInfo.CardName;
        }
        m_labelAtk.text = cardInfo.Attack.ToString();
        // Only the first entry of HpArray is shown.
        m_labelHp.text = cardInfo.HpArray[0].ToString();
        m_labelTimeWait.text = cardInfo.Wait;
        m_cardQualityManager.gameObject.SetActive(true);
        m_cardQualityManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Null);
        // Race codes not listed below fall back to "kindom", the same as "1"; "98" and "99" share
        // "items".
        string cardRace = "kindom";
        switch (cardInfo.Race)
        {
            case "1":
                cardRace = "kindom";
                break;
            case "2":
                cardRace = "senlin";
                break;
            case "3":
                cardRace = "manghuan";
                break;
            case "4":
                cardRace = "hell";
                break;
            case "98":
            case "99":
                cardRace = "items";
                break;
        }
        m_labelRace.stringID = cardRace;

        m_isFrag = isFrag;
        if ( isFrag )
        {
            m_objFrag.SetActive( true );
        }
        else
        {
            m_objFrag.SetActive( false );
        }

        // The callback can run after this method returns. If the loaded asset is not a Texture,
        // the cast gives null.
        ResourceSystem.Load(Common.GetCardHeadPath(cardInfo.CardId), delegate(Object asset)
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        });
    }

    void OnClick()
    {
        // m_isFrag holds the value from the last SetCardID call.
        if ( m_isFrag )
        {
            TiptopCardDetails.CreateBaseFragID( m_strID, null );
        }
        else
        {
            TiptopCardDetails.CreateBaseCardID( m_strID, null, null, null, false );
        }
    }
}
