/*
 * Checks the fields in order and stops at the first problem with its message: empty old or new
 * password, a new password under 4 characters, an empty confirmation, then a confirmation that
 * differs. Only after all of these pass does it show the loading cover and send the old and new
 * password to the passport.
 */
using UnityEngine;

/// <summary>
/// Changes the logged-in passport account's password: the old one, then the new one twice.
/// </summary>
public class AccountLogin_ChangePassword : MonoBehaviour
{
	public UIInput m_objOldPassword = null;
	public UIInput m_objPassword1 = null;
	public UIInput m_objPassword2 = null;
	
	private void Start()
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
	}
	
	private void OnClickOk()
	{
		string oldPassword = m_objOldPassword.text;
		string password1 = m_objPassword1.text;
		if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(password1))
		{
			//请输入密码
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
			return;
		}
		
		// Only the new password's length is checked; the old one only has to be non-empty.
		if (password1.Length < 4)
		{
			//密码长度至少4位
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordLength");
			return;
		}
		
		string password2 = m_objPassword2.text;
		if (string.IsNullOrEmpty(password2))
		{
			//请确认密码
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordagain");
			return;
		}
		
		if (!password1.Equals(password2))
		{
			RenbemexSDK.ShowAlphaMsgBox("passport_pwdNotSame");
			return;
		}
		
		UISystem.Instance.ShowLoading(this.gameObject);
		Renbemex.PassPort.ChangePwd(oldPassword, password1, callback =>
		{
			// The loading cover comes off for every reply, but the screen goes back only when
			// ShowPassportReply returns true.
			UISystem.Instance.OnLoadOK(this.gameObject);
			if (RenbemexSDK.ShowPassportReply(callback, "passport_ChangePwdOK"))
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
