using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// A label whose text comes from the language table by id; "$0", "$1"... take Format's arguments.
/// </summary>
public class StringIDLabel : MonoBehaviour
{
    private string m_strID;
    private string m_strText = string.Empty;

    public string stringID
    {
        get { return m_strID; }
        set
        {
            m_strID = value;
            text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString(value) ?? value;
        }
    }

    public string text
    {
        get { return m_strText; }
        set
        {
            m_strText = value ?? string.Empty;
            GetComponent<UILabel>().text = m_strText;
        }
    }

    public void Format(string[] args)
    {
        GetComponent<UILabel>().text = FormatText(m_strText, args);
    }

    public static string FormatText(string text, string[] args)
    {
        for (int i = 0; args != null && i < args.Length; i++)
        {
            text = text.Replace("$" + i, args[i]);
        }
        return text;
    }
}

/// <summary>
/// The star frame of a card; no stars hides it.
/// </summary>
public class CardQualityManager : MonoBehaviour
{
    public enum IconSize
    {
        Null,
        Small,
        Big,
    }

    public UISprite m_sprQuality;

    public void setCardQuality(int star, IconSize size)
    {
        m_sprQuality.gameObject.SetActive(star > 0);
        m_sprQuality.spriteName = "quality_" + star + (size == IconSize.Small ? "_s" : size == IconSize.Big ? "_b" : string.Empty);
    }
}

/// <summary>
/// The header's experience bar: the share of this level's experience already earned.
/// </summary>
public class ControlExp : MonoBehaviour
{
    public void SetFill()
    {
        UserInfo info = UserData.Instance.Info;
        int span = info.NextExp - info.PrevExp;
        GetComponent<UISprite>().fillAmount = span <= 0 ? 1f : Mathf.Abs((float)(info.Exp - info.PrevExp) / span);
    }
}

/// <summary>
/// A guide or story dialog: the line and the speakers' names and portraits; a tap answers 1.
/// </summary>
public class StepDialog : MonoBehaviour
{
    public UILabel m_labelText;
    public UILabel m_labelLeftName;
    public UILabel m_labelRightName;
    public UITexture m_texLeft;
    public UITexture m_texRight;

    private CallbackInt m_pfunCallback;

    public void Init(Dialogue dialogue)
    {
        m_labelText.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString(dialogue.strId) ?? dialogue.strId;
        SetPerson(m_labelLeftName, m_texLeft, dialogue.leftName, dialogue.leftPerson);
        SetPerson(m_labelRightName, m_texRight, dialogue.rightName, dialogue.rightPerson);
    }

    private void SetPerson(UILabel name, UITexture portrait, string personName, string person)
    {
        bool show = !string.IsNullOrEmpty(person);
        name.gameObject.SetActive(show);
        portrait.gameObject.SetActive(show);
        if (!show)
        {
            return;
        }
        name.text = personName;
        // A person is "cardId_sex", the portrait of that card.
        ResourceSystem.Load(Common.GetCardHeadPath(person.Split('_')[0]), delegate(Object asset)
        {
            portrait.mainTexture = asset as Texture;
        });
    }

    public void SetCallback(CallbackInt callback)
    {
        m_pfunCallback = callback;
    }

    void OnClick()
    {
        if (m_pfunCallback != null)
        {
            m_pfunCallback(1);
        }
    }
}

/// <summary>
/// A visual effect from Resources/Effects. It calls back when its duration is over (0 loops);
/// a preloaded effect waits unseen. An effect with no art is an empty object.
/// </summary>
public class Effect : MonoBehaviour
{
    public delegate void OnEffectCreate(Effect effect);

    public float m_fDuration = 1.0f;

    private Callback m_pfunCallback;
    private float m_fTime = 0;
    private bool m_bPreLoad = false;

    public bool PreLoad
    {
        get { return m_bPreLoad; }
        set { m_bPreLoad = value; }
    }

    public static void Create(string path, OnEffectCreate callback)
    {
        ResourceSystem.Load("Effects/" + path, delegate(Object prefab)
        {
            GameObject go = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
            string[] names = path.Split('/');
            go.name = names[names.Length - 1];
            Effect effect = go.GetComponent<Effect>();
            if (effect == null)
            {
                effect = go.AddComponent<Effect>();
            }
            callback(effect);
        });
    }

    public void SetCallback(Callback callback)
    {
        m_pfunCallback = callback;
    }

    void Update()
    {
        if (m_bPreLoad || m_fDuration <= 0 || m_fTime > m_fDuration)
        {
            return;
        }
        m_fTime += Time.deltaTime;
        if (m_fTime > m_fDuration && m_pfunCallback != null)
        {
            m_pfunCallback();
        }
    }
}

/// <summary>
/// One salary entry: its kind, amount and reason.
/// </summary>
public class AwardPrefab : MonoBehaviour
{
    public UISprite m_sprType;
    public UILabel m_labelValue;
    public UILabel m_labelDescribe;

    public void Init(JsonData info)
    {
        string type = info["AwardType"].ToString();
        m_sprType.spriteName = type == "1" ? "icon_coin" : type == "2" ? "icon_gem" : type == "3" ? "icon_ticket" : "icon_award";
        m_labelValue.text = info["AwardValue"].ToString();
        m_labelDescribe.text = info.Contains("Description") ? info["Description"].ToString() : string.Empty;
    }
}

/// <summary>
/// One goods row of the card store; a click reports the goods id to the store.
/// </summary>
public class UIStoreElement : MonoBehaviour
{
    public UILabel m_labelName;
    public UILabel m_labelContent;
    public UILabel m_labelPrice;
    public UISprite m_sprCurrency;

    private string m_strGoodsID;

    public void SetGoods(UIStore.Goods goods)
    {
        m_strGoodsID = goods.GoodsId;
        // The grid orders its rows by name.
        gameObject.name = "Goods" + goods.GoodsId;
        m_labelName.text = goods.Name;
        m_labelContent.text = goods.Content + goods.ExtraContent;
        OnUpdateGoods(goods);
    }

    /// <summary>The price rises by Add for every one already bought.</summary>
    void OnUpdateGoods(UIStore.Goods goods)
    {
        if (goods.GoodsId != m_strGoodsID)
        {
            return;
        }
        int price = goods.Coins > 0 ? goods.Coins : goods.Cash > 0 ? goods.Cash : goods.Ticket;
        m_sprCurrency.spriteName = goods.Coins > 0 ? "icon_coin" : goods.Cash > 0 ? "icon_gem" : "icon_ticket";
        m_labelPrice.text = (price + goods.Add * goods.Count).ToString();
    }

    void OnClick()
    {
        SendMessageUpwards("OnStoreElementClick", m_strGoodsID);
    }
}

/// <summary>
/// The summoning gesture played before cards are drawn; calls back when it is over.
/// </summary>
public class GestureEffect : MonoBehaviour
{
    public float m_fDuration = 1.0f;

    private Callback m_pfunCallback;
    private float m_fTime = -1;

    public void StartShow(Callback callback)
    {
        m_pfunCallback = callback;
        m_fTime = 0;
    }

    void Update()
    {
        if (m_fTime < 0)
        {
            return;
        }
        m_fTime += Time.deltaTime;
        if (m_fTime >= m_fDuration)
        {
            m_fTime = -1;
            m_pfunCallback();
        }
    }
}

/// <summary>
/// The card details layer: one card (base card, fragment or the player's own), or a row of drawn
/// cards shown one after another. Its buttons answer (card id, button): 0 and 1 the two buttons,
/// 3 skip.
/// </summary>
public class TiptopCardDetails : MonoBehaviour
{
    public delegate void OnButton(string id, int btnid);

    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelAtk;
    public UILabel m_labelHp;
    public UILabel m_labelWait;
    public UITexture m_texCard;
    public CardQualityManager m_cardQualityManager;
    public GameObject m_objFrag;
    public UISprite m_sprButton0;
    public UISprite m_sprButton1;
    public GameObject m_objSkip;

    private OnButton m_pfunCallback;
    private List<string> m_listCards = new List<string>();
    private List<bool> m_listFrags = new List<bool>();
    private int m_n32Current;
    private int m_n32Level;

    private static void Open(string[] cards, string[] frags, int level, string btn0, string btn1, bool bSkip, OnButton callback)
    {
        UISystem.Instance.CreateLayer("Card/TiptopCardDetails", delegate(GameObject layer)
        {
            TiptopCardDetails details = layer.GetComponent<TiptopCardDetails>();
            details.m_listCards.Clear();
            details.m_listFrags.Clear();
            foreach (string id in cards)
            {
                details.m_listCards.Add(id);
                details.m_listFrags.Add(false);
            }
            foreach (string id in frags)
            {
                details.m_listCards.Add(id);
                details.m_listFrags.Add(true);
            }
            details.m_n32Level = level;
            details.m_pfunCallback = callback;
            details.m_sprButton0.spriteName = btn0 ?? "round_queding";
            details.m_sprButton1.gameObject.SetActive(btn1 != null);
            details.m_sprButton1.spriteName = btn1 ?? string.Empty;
            details.m_objSkip.SetActive(bSkip);
            details.Show(0);
        });
    }

    private static string[] Split(string ids)
    {
        return string.IsNullOrEmpty(ids) ? new string[0] : ids.Split('_');
    }

    public static void CreateBaseCardID(string cardId, string btn0, string btn1, OnButton callback, bool bSkip)
    {
        Open(new string[] { cardId }, new string[0], 0, btn0, btn1, bSkip, callback);
    }

    public static void CreateBaseFragID(string cardId, OnButton callback)
    {
        Open(new string[0], new string[] { cardId }, 0, null, null, false, callback);
    }

    /// <summary>One of the player's cards, at its level.</summary>
    public static void CreateCardID(string userCardId, string btn0, string btn1, OnButton callback)
    {
        UserCardInfo card = UserData.Instance.CardGroup.GetUserCardInfo(userCardId);
        if (card == null)
        {
            return;
        }
        Open(new string[] { card.CardId }, new string[0], card.Level, btn0, btn1, false, callback);
    }

    public static void CreateBaseCards(string cards, string frags, bool bSkip, OnButton callback)
    {
        Open(Split(cards), Split(frags), 0, null, null, bSkip, callback);
    }

    public static void CreateBaseCards(string cards, bool bSkip, OnButton callback)
    {
        CreateBaseCards(cards, null, bSkip, callback);
    }

    private void Show(int index)
    {
        m_n32Current = index;
        CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(m_listCards[index]);
        if (card == null)
        {
            return;
        }
        int level = System.Math.Min(m_n32Level, card.AttackArray.Length - 1);
        m_labelName.text = card.CardName;
        m_labelLevel.text = "Lv." + level;
        m_labelAtk.text = card.AttackArray[level].ToString();
        m_labelHp.text = card.HpArray[System.Math.Min(level, card.HpArray.Length - 1)].ToString();
        m_labelWait.text = card.Wait;
        m_cardQualityManager.setCardQuality(card.Star, CardQualityManager.IconSize.Big);
        m_objFrag.SetActive(m_listFrags[index]);
        ResourceSystem.Load(Common.GetCardImgPath(card.CardId), delegate(Object asset)
        {
            m_texCard.mainTexture = asset as Texture;
        });
    }

    private void Answer(int btnid)
    {
        string id = m_listCards.Count > 0 ? m_listCards[m_n32Current] : null;
        UISystem.Instance.Backward(gameObject);
        if (m_pfunCallback != null)
        {
            m_pfunCallback(id, btnid);
        }
    }

    /// <summary>With cards left to show, the first button shows the next one.</summary>
    void OnButton0()
    {
        if (m_n32Current + 1 < m_listCards.Count)
        {
            Show(m_n32Current + 1);
            return;
        }
        Answer(0);
    }

    void OnButton1()
    {
        Answer(1);
    }

    void OnSkip()
    {
        Answer(3);
    }
}

/// <summary>
/// Rewards collected ("Coins_100", "CoinsExp_100_20", "Card_12", "Cards_62_4", "Rune_3") and shown together in one box.
/// </summary>
public static class BonusShow
{
    private static List<string> s_listBonus = new List<string>();

    public static void AddBonus(string bonus)
    {
        s_listBonus.Add(bonus);
    }

    /// <summary>Nothing to show answers 0 at once; otherwise the box answers 1 when closed.</summary>
    public static void Show(CallbackInt callback)
    {
        if (s_listBonus.Count == 0)
        {
            if (callback != null)
            {
                callback(0);
            }
            return;
        }
        List<string> lines = new List<string>();
        foreach (string bonus in s_listBonus)
        {
            lines.Add(Describe(bonus));
        }
        s_listBonus.Clear();
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
            box.Init("bonus_title", "dialog_sclose");
            box.setInfoText(box.m_labelInfo.text + "\n" + string.Join("\n", lines.ToArray()));
            box.SetCallback(delegate(int ret)
            {
                if (callback != null)
                {
                    callback(1);
                }
            });
        });
    }

    private static string Describe(string bonus)
    {
        string[] parts = bonus.Split('_');
        StringIDTable table = Singleton<LanguageSystem>.Instance.IDTable;
        switch (parts[0])
        {
            case "Card":
            case "Cards":
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(parts[1]);
                string name = card != null ? card.CardName : parts[1];
                return parts.Length > 2 ? name + " x" + parts[2] : name;
            case "CoinsExp":
                return table.GetUIString("bonus_Coins") + " " + parts[1] + " " + table.GetUIString("bonus_Exp") + " " + parts[2];
            case "Coins":
            case "Exp":
            case "Cash":
            case "Ticket":
            case "Rune":
                return (table.GetUIString("bonus_" + parts[0]) ?? parts[0]) + " " + parts[1];
        }
        return bonus;
    }
}

/// <summary>
/// Story lines queued by the map and shown one dialog at a time.
/// </summary>
public static class DialogueShow
{
    private static Queue<Dialogue> s_queDialogues = new Queue<Dialogue>();

    public static void Add(List<Dialogue> dialogues)
    {
        foreach (Dialogue dialogue in dialogues)
        {
            s_queDialogues.Enqueue(dialogue);
        }
    }

    /// <summary>Answers 0 when there was nothing to show, 1 after the last line.</summary>
    public static void Show(CallbackInt callback)
    {
        if (s_queDialogues.Count == 0)
        {
            callback(0);
            return;
        }
        Dialogue dialogue = s_queDialogues.Dequeue();
        UISystem.Instance.CreateDialogGuideBox("Guide/White_Dialog", delegate(GameObject layer)
        {
            if (layer == null)
            {
                s_queDialogues.Clear();
                callback(0);
                return;
            }
            StepDialog dialog = layer.GetComponent<StepDialog>();
            dialog.Init(dialogue);
            dialog.SetCallback(delegate(int ret)
            {
                UISystem.Instance.DestroyGuideDialog(layer);
                if (s_queDialogues.Count == 0)
                {
                    callback(1);
                    return;
                }
                Show(callback);
            });
        });
    }
}

/// <summary>
/// The loading overlay. An overlay that fades in (a layer is being opened) also fades out.
/// </summary>
public class LoadingUI : MonoBehaviour
{
    public static bool s_isDestroy = false;

    /// <summary>The overlay that fades in carries a TweenAlpha and fades out the same way.</summary>
    void Start()
    {
        s_isDestroy = GetComponent<TweenAlpha>() != null;
    }

    /// <summary>The rest of the 0.2 s fade-in.</summary>
    public float OnShortLoadOver()
    {
        UIPanel panel = GetComponent<UIPanel>();
        return panel == null ? 0f : (1 - panel.alpha) * 0.2f;
    }
}

/// <summary>
/// A line that shows for a while at the top; notices wait their turn.
/// </summary>
public class NoticeUI : MonoBehaviour
{
    public UILabel m_labelText;
    public float m_fLifeTime = 2.0f;

    private float m_fTime = 0;

    /// <summary>The text is a language id or the text itself; "$0"... take the arguments.</summary>
    public static void Create(string text, params string[] args)
    {
        string line = StringIDLabel.FormatText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString(text) ?? text, args);
        UISystem.Instance.CreateNotice(delegate(GameObject notice)
        {
            notice.GetComponent<NoticeUI>().m_labelText.text = line;
        });
    }

    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime >= m_fLifeTime)
        {
            m_fTime = float.MinValue;
            UISystem.Instance.DestroyNotice(gameObject);
        }
    }
}
