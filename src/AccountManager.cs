/*
 * Account menu that opens the e-mail binding, password change and password recovery layers. In SPP
 * mode the binding and change buttons are hidden.
 */
using UnityEngine;
using Evbebex.Renbemex;

public class AccountManager : MonoBehaviour
{
	public GameObject m_bindMailBtn;
	public GameObject m_changePwdBtn;
	
	private void Start()
	{
		UISprite[] UIs = gameObject.transform.GetComponentsInChildren<UISprite>();

		foreach (UISprite obj in UIs)
		{
			if (obj.atlas.name != "ui_text")
				continue;
			
			obj.MakePixelPerfect();
		}
		
		// Loading ends at start because the menu needs no data.
		UISystem.Instance.OnLoadOK(this.gameObject);
	}
	
	private void OnLoad()
	{
		if (GameClient.Instance.isSpp)
		{
			m_bindMailBtn.SetActive(false);
			m_changePwdBtn.SetActive(false);
		}
	}
	
	private void OnBindingEmail()
	{
		UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_BindingEmail");
	}
	
	private void OnChangePassword()
	{
		UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ChangePassword");
	}
	
	private void OnFindPassword()
	{
		UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_findPassword");
	}
	
	private void OnReturn()
	{
    	UISystem.Instance.Backward(this.gameObject);
	}
}
