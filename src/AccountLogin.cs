using UnityEngine;

/// <summary>
/// Account login: a name and a password, checked by SPP or the passport as the device login is,
/// then the game-server login; a new player goes on to the nickname, a returning one through the
/// update scene. Opens registration and password recovery.
/// </summary>
public class AccountLogin : MonoBehaviour
{
	public UIInput m_objAccount = null;
	public UIInput m_objPassword = null;
	
	private void Start()
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
	}
	
	private void OnClickLogin()
	{
		string username = m_objAccount.text;
		if (string.IsNullOrEmpty(username))
		{
			//请输入帐号
			RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
			return;
		}
		
		string password = m_objPassword.text;
		if (string.IsNullOrEmpty(password))
		{
			//请输入密码
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
			return;
		}
		
		UISystem.Instance.ShowLoading(this.gameObject);
		if (GameClient.Instance.isSpp)
		{
			// A network error is shown by the HttpClient's error handler.
			Renbemex.SPP.LoginByUserName(username, password, ret =>
			{
				if (ret.NetError)
				{
					UISystem.Instance.OnLoadOK(this.gameObject);
				}
				else if (!ret.Body["retcode"].ToString().Equals("0"))
				{
					UISystem.Instance.OnLoadOK(this.gameObject);
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						layer.GetComponent<Alpha_MsgBox>().setInfoText(ret.Body["message"].ToString());
					});
				}
				else
				{
					GameServerLogin.Login(OnLogin);
				}
			});
		}
		else
		{
			Renbemex.PassPort.LoginByUserName(username, password, callback =>
			{
				if (!callback.Success)
				{
					UISystem.Instance.OnLoadOK(this.gameObject);
					//通讯出错
					RenbemexSDK.ShowAlphaMsgBox("http_io");
				}
				else if (!callback.data["returnCode"].Equals("0"))
				{
					UISystem.Instance.OnLoadOK(this.gameObject);
					RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
				}
				else
				{
					UserPassportData.writePassPort(callback.data["returnObjs"].ToJson());
					GameServerLogin.Login(OnLogin);
				}
			});
		}
	}
	
	private void OnLogin(Response ret)
	{
		if (!ret.Success)
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			return;
		}
		
		if (int.Parse(ret.Data["isSetNick"].ToString()) == 0)
		{
			HttpClient.Instance.Request("user.php?do=GetUserinfo", null, OnCheckVersion);
		}
		else
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
		}
	}
	
	private void OnCheckVersion(Response ret)
	{
		if (ret.Success)
		{
			GameClient.Instance.LoadScene("update");
		}
		else
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
		}
	}
	
	private void OnClickRegister()
	{
		UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_Register");
	}
	
	private void OnClickFindPassword()
	{
		UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_findPassword");
	}
	
	private void OnReturn()
	{
		UISystem.Instance.Backward(this.gameObject);
	}
}
