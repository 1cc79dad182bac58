using UnityEngine;

/// <summary>
/// Facebook and VK logins: the network's sign-in SDK gives a token, the passport logs that token's
/// account in and hands out its login data. Answers 0 on success.
/// </summary>
public class RenbemexSDK
{
    private string m_strFacebookToken = null;

    public void InitRenbemexSDK()
    {
        SocialSignIn.Init();
    }

    public void GetOAuth_Facebook(CallbackInt callback)
    {
        SocialSignIn.SignIn("facebook", delegate(string token)
        {
            m_strFacebookToken = token;
            callback(token == null ? 1 : 0);
        });
    }

    public void LoginGameByFacebook(CallbackInt callback)
    {
        LoginByToken("facebook", m_strFacebookToken, callback);
    }

    public void LoginGameByVK(CallbackInt callback)
    {
        SocialSignIn.SignIn("vk", delegate(string token)
        {
            if (token == null)
            {
                ShowAlphaMsgBox("passport_svrerror");
                callback(1);
                return;
            }
            LoginByToken("vk", token, callback);
        });
    }

    private void LoginByToken(string platform, string token, CallbackInt callback)
    {
        Renbemex.PassPort.LoginByToken(platform, token, delegate(Renbemex.CallbackData data)
        {
            if (!data.Success)
            {
                ShowAlphaMsgBox("http_io");
                callback(1);
            }
            else if (data.data["returnCode"].ToString() != "0")
            {
                ShowAlphaMsgBox("passport_" + data.data["returnCode"].ToString());
                callback(1);
            }
            else
            {
                callback(0);
            }
        });
    }

    public static void ShowAlphaMsgBox(string id)
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            layer.GetComponent<Alpha_MsgBox>().Init(id, "dialog_sclose");
        });
    }

    /// <summary>
    /// Shows what a passport call answered: http_io when nothing came back, the code's message on a
    /// refusal, okId on success. True on success.
    /// </summary>
    public static bool ShowPassportReply(Renbemex.CallbackData data, string okId)
    {
        string id = !data.Success ? "http_io" : !data.data["returnCode"].Equals("0") ? "passport_" + data.data["returnCode"] : okId;
        ShowAlphaMsgBox(id);
        return id == okId;
    }
}
