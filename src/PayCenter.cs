/*
 * Static entry points for opening payment. Open shows a closed-payment message box when the UC or
 * KY platform flag is set and otherwise calls OpenWebPay, which formats the pay-center URL from
 * user data and opens it in a web view.
 */
using UnityEngine;

public class PayCenter : MonoBehaviour {
    public static void Open()
    {
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                msgbox.Init("pay_closed", "dialog_sclose");
            });
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
        {
			UISystem.Instance.CreateLayer ("Store/Recharge");
        }
        else
        {
            OpenWebPay();
        }
    }

    public static void OpenWebPay()
    {
        var uid = UserData.Instance.Info.UID;
        var nickName = UserData.Instance.Info.UserName;
        string language = GameClient.Instance.m_strLanguage;
        string host = GameClient.Instance.m_strHost;
        string url = GameClient.Instance.m_strPayCenterUrl;
        // m_strPayCenterUrl is a composite format string whose {0} to {3} receive uid, nickName,
        // language and host in that order; a placeholder index above 3 throws FormatException.
        string webURL = string.Format(url, uid, nickName,language,host);
        //网页支付使用 开启的方式
        Platform.Platform.GetInstance().OpenWebview(webURL);
    }

    public static void Pay(string productId)
    {
        var uid = UserData.Instance.Info.UID;
        var nickName = UserData.Instance.Info.UserName;
        string host = GameClient.Instance.m_strHost;
        string mac = GameClient.Instance.m_deviceMac;
    }
}
