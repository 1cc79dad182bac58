using UnityEngine;

/// <summary>
/// Base of the message boxes that UISystem queues: the box answers its callback with the button
/// pressed (1 agree/ok, 0 cancel) and takes itself off the queue.
/// </summary>
public class MessageBox : MonoBehaviour
{
    public UISystem.Layer Layer = UISystem.Layer.Layer_MessageBox_Low;

    protected CallbackInt m_pfunCallback = null;

    /// <summary>
    /// A box behind the front one is loaded transparent and shown when it reaches the front.
    /// </summary>
    public void OnLoad(bool bShow)
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.alpha = bShow ? 1f : 0f;
        }
    }

    public void OnRefresh()
    {
        OnLoad(true);
    }

    public void SetCallback(CallbackInt callback)
    {
        m_pfunCallback = callback;
    }

    /// <summary>
    /// Closes the box as its cancel button does; the callback hears 0 only when asked.
    /// </summary>
    public void Cancel(bool bCallback)
    {
        Close(0, bCallback);
    }

    protected void Close(int ret)
    {
        Close(ret, true);
    }

    private void Close(int ret, bool bCallback)
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (bCallback && m_pfunCallback != null)
        {
            m_pfunCallback(ret);
        }
    }

    protected static string Text(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return string.Empty;
        }
        string text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString(id);
        return text ?? id;
    }

    void OnOkButton()
    {
        Close(1);
    }

    void OnAgreeButton()
    {
        Close(1);
    }

    void OnCancelButton()
    {
        Close(0);
    }
}

/// <summary>
/// A message with a hint line ("tap to close"); a tap anywhere closes it.
/// </summary>
public class Alpha_MsgBox : MessageBox
{
    public UILabel m_labelInfo;
    public UILabel m_labelHints;

    private string m_strInfo = string.Empty;

    public void Init(string id, string hintsId)
    {
        setInfoText(Text(id));
        setHintsID(hintsId);
    }

    public void setInfoText(string text)
    {
        m_strInfo = text;
        m_labelInfo.text = text;
    }

    public void setFormatInfo(string[] args)
    {
        m_labelInfo.text = StringIDLabel.FormatText(m_strInfo, args);
    }

    public void setHintsID(string hintsId)
    {
        m_labelHints.text = Text(hintsId);
    }

    void OnClick()
    {
        Close(1);
    }
}

/// <summary>
/// A question with agree and cancel buttons.
/// </summary>
public class Agree_Cancel_MsgBox : MessageBox
{
    public UILabel m_labelInfo;

    public void Init(string id)
    {
        m_labelInfo.text = Text(id);
    }
}

/// <summary>
/// A price question ("$0" in the text takes the price) with agree and cancel buttons.
/// </summary>
public class Agree_Cancel_Buy_MsgBox : MessageBox
{
    public UILabel m_labelInfo;

    public void Init(string id, string[] args)
    {
        m_labelInfo.text = StringIDLabel.FormatText(Text(id), args);
    }
}

/// <summary>
/// A shortfall notice: cancel, or buy, which opens the recharge.
/// </summary>
public class Cancel_Buy_MsgBox : MessageBox
{
    public UILabel m_labelInfo;

    public void Init(string id)
    {
        m_labelInfo.text = Text(id);
    }

    void OnBuyButton()
    {
        Close(1);
        PayCenter.Open();
    }
}

/// <summary>
/// A rich-text page (the terms of service) with agree and cancel buttons.
/// </summary>
public class Agree_Cancel_HtmlMsgBox : MessageBox
{
    public UILabel m_labelHtml;

    public void Init(string html)
    {
        m_labelHtml.text = html;
    }
}

/// <summary>
/// A message with one OK button; set up through the messages Init(id) and Format(args).
/// </summary>
public class OK_MsgBox : MessageBox
{
    public UILabel m_labelInfo;

    private string m_strInfo = string.Empty;

    void Init(string id)
    {
        m_strInfo = Text(id);
        m_labelInfo.text = m_strInfo;
    }

    void Format(string[] args)
    {
        m_labelInfo.text = StringIDLabel.FormatText(m_strInfo, args);
    }
}

/// <summary>
/// Offers to share a moment on the microblog. A successful share answers 4; the award line shows
/// when sharing earns one.
/// </summary>
public class SoftBlogMsgBox : MessageBox
{
    public const int m_n32Shared = 4;

    public UILabel m_labelInfo;
    public GameObject m_objAward;

    public void Init(string id, string[] args)
    {
        Init(id, args, false);
    }

    public void Init(string id, string[] args, bool bAward)
    {
        m_labelInfo.text = StringIDLabel.FormatText(Text(id), args);
        m_objAward.SetActive(bAward);
    }

    void OnShareButton()
    {
        System.Collections.Hashtable content = new System.Collections.Hashtable();
        content["content"] = m_labelInfo.text;
        cn.sharesdk.unity3d.ShareSDK.shareContent(cn.sharesdk.unity3d.PlatformType.SinaWeibo, content,
            delegate(cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, System.Collections.Hashtable shareInfo, System.Collections.Hashtable error, bool end)
            {
                GameClient.ShareResultHandler(state, type, shareInfo, error, end);
                if (state == cn.sharesdk.unity3d.ResponseState.Success && m_pfunCallback != null)
                {
                    m_pfunCallback(m_n32Shared);
                }
            });
        Close(1);
    }
}

/// <summary>
/// The battle summary: win or loss, coins, exp and the star condition or hint.
/// </summary>
public class Battle_Result_MsgBox : MessageBox
{
    public UILabel m_labelResult;
    public UILabel m_labelCoins;
    public UILabel m_labelExp;
    public UILabel m_labelCondition;
    public UILabel m_labelHint;
    public UILabel m_labelExtra;

    public void Init(bool bWin, int mode)
    {
        m_labelResult.text = Text(bWin ? "battle_win" : "battle_lose");
        m_labelCondition.gameObject.SetActive(false);
        m_labelHint.gameObject.SetActive(false);
        m_labelExtra.gameObject.SetActive(mode != 1);
    }

    public void SetCoins(int coins)
    {
        m_labelCoins.text = coins.ToString();
    }

    public void SetExp(int exp)
    {
        m_labelExp.text = exp.ToString();
    }

    /// <summary>"0" means no hint.</summary>
    public void SetHint(string hint)
    {
        m_labelHint.gameObject.SetActive(hint != "0");
        m_labelHint.text = hint == "0" ? string.Empty : Text(hint);
    }

    public void SetCondition(string condition, bool bReached)
    {
        m_labelCondition.gameObject.SetActive(true);
        m_labelCondition.text = Text(condition) + " " + Text(bReached ? "condition_reached" : "condition_missed");
    }

    public void SetHonor(int honor)
    {
        m_labelExtra.text = Text("honor") + honor;
    }

    public void SetPoints(string points)
    {
        m_labelExtra.text = Text("points") + points;
    }

    public void SetT(int seconds)
    {
        m_labelExtra.text = m_labelExtra.text + " " + seconds + "s";
    }

    public void SetAnger(string anger)
    {
        m_labelExtra.text = Text("anger") + anger;
    }
}
