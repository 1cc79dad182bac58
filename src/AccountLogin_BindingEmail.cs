using UnityEngine;

/// <summary>
/// Binds the logged-in passport account to an e-mail and a password, which then log in by name.
/// </summary>
public class AccountLogin_BindingEmail : MonoBehaviour
{
	public UIInput m_objAccount = null;
	public UIInput m_objPassword = null;
	
	private void Start()
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
	}
	
	private void OnClickOk()
	{
		string name = m_objAccount.text;
		// The register screen's e-mail check and message.
		System.Text.RegularExpressions.Regex reg
			= new System.Text.RegularExpressions.Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
		if (!reg.IsMatch(name))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				layer.GetComponent<Alpha_MsgBox>().setInfoText("请输入合法的邮箱地址");
			});
			return;
		}
		
		string password = m_objPassword.text;
		if (string.IsNullOrEmpty(password))
		{
			//请输入密码
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
			return;
		}
		
		if (password.Length < 4)
		{
			//密码长度至少4位
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordLength");
			return;
		}
		
		UISystem.Instance.ShowLoading(this.gameObject);
		Renbemex.PassPort.BindAccount(name, password, callback =>
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if (RenbemexSDK.ShowPassportReply(callback, "passport_BindOK"))
			{
				UISystem.Instance.Backward(this.gameObject);
			}
		});
	}
	
	private void OnReturn()
	{
		UISystem.Instance.Backward(this.gameObject);
	}
}
