/*
 * Asks the passport service to recover the password for the entered account. The callback ends
 * loading, then shows the passport_<returnCode> text, a success text or a communication error.
 */
using UnityEngine;

using Evbebex.Renbemex;

public class AccountLogin_findPassword : MonoBehaviour
{
	public UIInput m_objAccount = null;
	
	private void Start()
	{
		UISprite[] UIs = gameObject.transform.GetComponentsInChildren<UISprite>();

		foreach (UISprite obj in UIs)
		{
			if (obj.atlas.name != "ui_text")
				continue;
			
			obj.MakePixelPerfect();
		}
		
		// Loading ends at once because this screen waits on no request until OK is pressed.
		UISystem.Instance.OnLoadOK(this.gameObject);
	}
	
	private void OnClickOk()
	{
		string username = m_objAccount.text;
		if (string.IsNullOrEmpty(username))
		{
			//请输入帐号
			RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
			return;
		}
		
		UISystem.Instance.ShowLoading(this.gameObject);
		
		
		Renbemex.PassPort.ForgetPwd(username, callback =>
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if (callback.Success)
			{
				if (!callback.data["returnCode"].Equals("0"))
				{
					//1、出错
					RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
				}
				else
				{
					RenbemexSDK.ShowAlphaMsgBox("passport_FindPasswordOK");
				}
			}
			else
			{
				//通讯出错
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
				{
					Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
					
					msgBox.Init("http_io", "dialog_sclose");
				});
			}
		});
	}
	
	private void OnReturn()
	{
    	UISystem.Instance.Backward(this.gameObject);
	}
}
