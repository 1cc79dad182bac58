/*
 * Drives the login screen. It picks which login buttons to show from the platform flags and the
 * language, plays the background effect and music, and routes each login path to a game server
 * login. Device-ID login goes through one of two SDK paths and retries after three seconds while
 * the account is still being created; the social logins poll the same way until a login key
 * exists. A successful game server login leads either to the nickname screen or to loading the
 * update scene, and the failure branches call OnLoadOK to clear the loading overlay.
 */
using UnityEngine;
using Renbemex;
using LitJson;

public class LoginRegisterUI : MonoBehaviour
{
	public GameObject m_objFacebook;
	public GameObject m_objVK;
	public GameObject m_objUIID;
	public GameObject m_objAccount;

	public GameObject m_pobjBackground;
	public UILabel m_pobjVersion;

	public GameObject m_pobjPlaytesting;
	// ui bg villain
	private GameObject m_pobjBackgroundCamera;
	private Camera m_3dCamera;
	bool beSDKInit = false;

	// Use this for initialization
	void Awake()
	{
			// The device and account buttons start with a transparent default color. OnFadeIn
			// tweens them in, and OnButtonFadeIn sets the default color back to white.
			Color zeroAlpha = new Color (1f, 1f, 1f, 0f);
			m_objUIID.GetComponent<UIButton> ().defaultColor = zeroAlpha;
			m_objAccount.GetComponent<UIButton> ().defaultColor = zeroAlpha;
	}

	void Start()
	{
		// On this master platform the account button is moved to x 0, keeping its y and z.
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
		{
			m_objAccount.transform.localPosition = new Vector3(0, m_objAccount.transform.localPosition.y, m_objAccount.transform.localPosition.z);
		}
		string version = "ver: " + GameClient.Instance.m_strGameVersion;
		// This adds a second line to the version label holding the support email.
		if (GameClient.Instance.m_strLanguage != "ru") 
		{
			// if language is not russian we add contact info
			version += "\nContact: " + GameClient.Instance.m_strSupportEmail;
		}
		m_pobjVersion.text = version;
		// Master builds show only the account button, while passport and SPP builds show both. If
		// none of these flags is set, both buttons keep their state from the scene.
		if (GameClient.Instance.isMaster) 
		{
			m_objAccount.SetActive(true);
			m_objUIID.SetActive(false);
		} 
		else if(GameClient.Instance.isPassport) 
		{
			m_objAccount.SetActive(true);
			m_objUIID.SetActive(true);
			
		} 
		else if(GameClient.Instance.isSpp) 
		{
			m_objAccount.SetActive(true);
			m_objUIID.SetActive(true);
		}
		// Each social login button is kept for one language only: en keeps the first button and ru
		// keeps the second.
		if (GameClient.Instance.m_strLanguage != "en") 
		{
			m_objFacebook.SetActive(false);
		}
		if (GameClient.Instance.m_strLanguage != "ru") 
		{
			m_objVK.SetActive(false);
		}
		// Only sprites from the ui_text atlas are snapped to their native pixel size; other
		// sprites keep their layout size.
		UISprite[] uis = gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach (UISprite sp in uis) {
				if (sp.atlas.name != "ui_text") continue;
				sp.MakePixelPerfect ();
		}

		// The background effect loads asynchronously and is parented under the background object.
		// The camera found inside it is stored in a field.
		ResourceSystem.Load("Effects/Scene_Main/Login", delegate(UnityEngine.Object asset) {
			GameObject pobjEffect = (GameObject)Instantiate(asset);
			m_pobjBackgroundCamera = pobjEffect;
			pobjEffect.transform.parent = m_pobjBackground.transform;

			m_3dCamera = pobjEffect.GetComponentInChildren<Camera>();
		});

		GameClient.Instance.PlayMainSound();
	}

	void OnLoad(UISystem.LoadOperation op)
	{
		// The playtest prompt starts hidden and is shown only from the first device login tap.
		m_pobjPlaytesting.SetActive(false);

		MATPlugins.MATtrackAction(MATPlugins.EventID.Open, 0);
	}

	void OnRefresh(UISystem.LoadOperation op)
	{
	}

	void OnFadeIn()
	{
			
			m_objUIID.GetComponent<TweenAlpha>().Play(true);
			m_objAccount.GetComponent<TweenAlpha>().Play(true);
	}
	void OnButtonFadeIn()
	{
			
			m_objUIID.GetComponent<UIButton>().defaultColor = Color.white;
			m_objAccount.GetComponent<UIButton>().defaultColor = Color.white;
	}
	void OnClickUDIDLogin()
	{
			// If a login key is already stored, the device SDK is skipped and the login goes
			// straight to the game server.
			if(UserPassportData.hasLoginGameKey())
			{
					UISystem.Instance.ShowLoading(gameObject);
					GameServerLogin.Login(OnLogin);
					return;
			}
			// The PlayerPrefs key makes the playtest prompt appear only on the first tap without a
			// login key. Later taps log in by device ID directly.
			string	oldTimeStr = "PlayTestSeleted";

			if (!PlayerPrefs.HasKey (oldTimeStr)) {
				m_pobjPlaytesting.SetActive(true);
				PlayerPrefs.SetString(oldTimeStr, "true");
			} else {
				UDIDLogin();
			}
	}
	/// <summary>
	/// "Next time" closes the prompt and goes on with the device login unless a privacy box is shown.
	/// </summary>
	void OnNextTimeClick()
	{
		m_pobjPlaytesting.SetActive(false);
		if (!ShowPrivacy ())
		{
			UDIDLogin();
		}
	}
	void OnRegisterClick()
	{
		m_pobjPlaytesting.SetActive(false);
		// Registering closes the prompt and then takes the same path as the account login button.
		OnClickAccountLogin ();

	}

	void UDIDLogin()
	{
			UISystem.Instance.ShowLoading(gameObject);
			if (GameClient.Instance.isSpp)
			{
					// A retcode other than 0 shows the server's message. A retcode of 0 with a
					// data object logs into the game server. A retcode of 0 without data means the
					// device account is still being set up, so the whole call repeats after 3
					// seconds through Invoke while the overlay stays up.
					Renbemex.SPP.LoginByUdid(delegate(SPPCallbackData callback) {
							if (callback.Success)
							{
									if (!callback.data["retcode"].ToString().Equals("0"))
									{
											UISystem.Instance.OnLoadOK(gameObject);
											UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
													Alpha_MsgBox pobjMsgBox = layer.GetComponent<Alpha_MsgBox>();
													pobjMsgBox.setInfoText(callback.data["message"].ToString());
											});
									}
									else if (callback.data.Contains("data") && callback.data["data"] != null)
									{
											GameServerLogin.Login(OnLogin);
									}
									else
									{
											DebugLog.Log("New UDID incoming! Wait for 3 seconds to relogin");
											Invoke("UDIDLogin", 3);
									}
							}
							else
							{
									UISystem.Instance.OnLoadOK(gameObject);
									UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
											Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
											msgbox.Init("http_io", "dialog_sclose");
									});
							}
					});
			}
			else
			{
					// This branch follows the same three cases, keyed on returnCode and
					// returnObjs. An error code is shown through a text key with a passport_
					// prefix, for example passport_5 for code 5.
					Renbemex.PassPort.LoginByUdid(delegate(CallbackData callback) {
							if (callback.Success)
							{
									if (!callback.data["returnCode"].Equals((JsonData)"0"))
									{
											UISystem.Instance.OnLoadOK(gameObject);
											RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
									}
									else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
									{
											GameServerLogin.Login(OnLogin);
									}
									else
									{
											DebugLog.Log("New UDID incoming! Wait for 3 seconds to relogin");
											Invoke("UDIDLogin", 3);
									}
							}
							else
							{
									UISystem.Instance.OnLoadOK(gameObject);
									UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
											Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
											msgbox.Init("http_io", "dialog_sclose");
									});
							}
					});
			}
	}

	void OnLogin(Response ret)
	{
			if (!ret.Success)
			{
					UISystem.Instance.OnLoadOK(gameObject);
					return;
			}

			// If isSetNick is 0, the code fetches user info and moves on through OnCheckVersion.
			// Any other value opens the nickname screen.
			if (int.Parse(ret.Data["isSetNick"].ToString()) == 0)
			{
				HttpClient.Instance.Request("user.php?do=GetUserinfo", null, OnCheckVersion);
			}
			else
			{
					UISystem.Instance.OnLoadOK(gameObject);
					UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
			}
	}

	void OnClickAccountLogin()
	{
			// Master builds act only on this one platform; other master platforms do nothing on
			// this button.
			if (GameClient.Instance.isMaster) 
			{
			    if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
				{
					// UC SDK states: still initialising shows a wait message, any other state that
					// is not ready retries initSDK, and ready opens the UC login.
					if(GameClient.Instance.SppUCSDKInited != GameClient.UCSppInitStatus.Inited)
					{
						if(GameClient.Instance.SppUCSDKInited == GameClient.UCSppInitStatus.Uninited)
						{
							UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
								Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
								msgbox.Init ("game_under_init", "dialog_sclose");
							});
						} 
						else 
						{ 
							UCGameSdk.initSDK(UCConfig.debugMode,UCConfig.logLevel,UCConfig.cpid,UCConfig.gameid, UCConfig.serverid,UCConfig.servername,UCConfig.enablePayHistory,UCConfig.enableLogout );
						}
					} 
					else 
					{
						UCGameSdk.login(false,string.Empty);
					}
				}
			} 
			else if(GameClient.Instance.isPassport || GameClient.Instance.isSpp) 
			{
				UISystem.Instance.CreateLayer ("LoginRegister/AccountLogin/AccountLogin");
			}
	}

	/// <summary>
	/// The token is handed to Master.Login, and the reply comes back through OnMasterLogin.
	/// </summary>
	public void masterLoginCallback(string token)
	{
		DebugLog.Log ("masterLoginCallback " + token);
		Master.Login(OnMasterLogin, token);
		
	}
		//PTM的回调接口

		private void PTMInitCallback(string info) {
		}
		
		private void PTMReadFileCallback(string info) {
		}
		
		private void PTMLoginCallback(string info) {
		
		}
		
		/// <summary>
		/// The logout and pay callbacks only log the info string they receive; the other callbacks
		/// in this group are empty.
		/// </summary>
		private void PTMLoginOutCallback(string info) {
				DebugLog.Log("PTMLoginOutCallback");
				DebugLog.Log("info = "+ info);
		}
		
		private void PTMPayCallback(string info) {
				DebugLog.Log("PTMPayCallback");
				DebugLog.Log("info = "+ info);
		}
		

	void OnClickFacebookLogin()
	{
			// A nonzero OAuth result shows a server error box. A result of zero shows the overlay
			// and starts the game login polling.
			Singleton<RenbemexSDK>.Instance.GetOAuth_Facebook(delegate(int retgetoauth) {
					if (retgetoauth != 0)
					{
							RenbemexSDK.ShowAlphaMsgBox("passport_svrerror");
							return;
					}

					UISystem.Instance.ShowLoading(gameObject);
					LoginGameByFacebook();
			});
	}
	
	void OnMasterLogin(Response ret)
	{
			if (!ret.Success)
			{
					UISystem.Instance.OnLoadOK(gameObject);
					return;
			}
		DebugLog.Log (ret.Data.ToJson ());
			
			// A reply without a current field is treated as an I/O error.
			if (!ret.Data.Contains("current"))
			{
					UISystem.Instance.OnLoadOK(gameObject);
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
							Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
							msgbox.Init("http_io", "dialog_sclose");
					});
					UISystem.Instance.OnLoadOK(gameObject);
				
					return;
			}
			
			// New accounts must pass Pselect with Status 1 and then the game server login, after
			// which they always go to the nickname screen. Existing accounts log in directly and
			// branch on isSetNick below.
			if ((bool)ret.Data["new"])
			{
					Master.Pselect(delegate(Response retPselect) {
							DebugLog.Log("GameClient.Instance.MLogin.Pselect bak");
							if (retPselect.Status != 1)
							{ 
                      	    DebugLog.Log("!retPselect.Success");
							UISystem.Instance.OnLoadOK(gameObject);
							UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
									Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
									msgbox.Init("http_io", "dialog_sclose");
							});
					}
					else
					{
						DebugLog.Log("   -- retPselect.Success");
						GameServerLogin.Login(delegate(Response retMpLogin) {
							DebugLog.Log("GameClient.Instance.MLogin.MpLogin bak");
							if (!retMpLogin.Success)
							{
									UISystem.Instance.OnLoadOK(gameObject);
									UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
											Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
											msgbox.Init("http_io", "dialog_sclose");
									});
							}
							else
							{
								    UISystem.Instance.OnLoadOK(gameObject);
									UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
							}
							
				});
					}
			});
			}
			
			else
			{
					GameServerLogin.Login(delegate(Response retMpLogin) {
							if (!retMpLogin.Success)
							{
									UISystem.Instance.OnLoadOK(gameObject);
									UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
											Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
											msgbox.Init("http_io", "dialog_sclose");
									});
							}
							else
							{
									// isSetNick is read from the master login reply captured from
									// the outer call, not from the game server reply. A value of 1
									// opens the nickname screen. Otherwise user info is fetched
									// with the card-chip flag and the update scene loads.
									if (ret.Data.Contains("isSetNick") && int.Parse(ret.Data["isSetNick"].ToString()) == 1)
									{
											UISystem.Instance.OnLoadOK(gameObject);
											UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
									}
									else
									{
											HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1",  null, delegate(Response retInfo) {
													if (retInfo.Success)
													{
															GameClient.Instance.LoadScene("update");
													}
													else
													{
															UISystem.Instance.OnLoadOK(gameObject);
													}
											});
									}
							}
					});
	
			}
	}

	void LoginGameByFacebook()
	{
			// If the result is zero but no login key exists yet, the call is repeated after 3
			// seconds. The loop stops once the key exists or the SDK returns a nonzero result.
			Singleton<RenbemexSDK>.Instance.LoginGameByFacebook(delegate(int ret) {
					if (ret == 0)
					{
							if (!UserPassportData.hasLoginGameKey())
							{
									Invoke("LoginGameByFacebook", 3);
							}
							else
							{
									UISystem.Instance.ShowLoading(gameObject);
									GameServerLogin.Login(OnLogin);
							}
					}
					else
					{
							UISystem.Instance.OnLoadOK(gameObject);
					}
			});
	}

	void OnClickVKLogin()
	{
			// This uses the same polling as the other social login, but it re-enters through the
			// click handler and never raises the overlay itself, although its failure branch still
			// calls OnLoadOK.
			Singleton<RenbemexSDK>.Instance.LoginGameByVK(delegate(int ret) {
					if (ret == 0)
					{
							if (!UserPassportData.hasLoginGameKey())
							{
									Invoke("OnClickVKLogin", 3);
							}
							else
							{
									GameServerLogin.Login(OnLogin);
							}
					}
					else
					{
							UISystem.Instance.OnLoadOK(gameObject);
					}
			});
	}
	
	/// <summary>
	/// A successful user info fetch moves on to the update scene. On failure only the overlay is
	/// cleared, so the login buttons can be used again.
	/// </summary>
	void OnCheckVersion(Response ret)
	{
			if (ret.Success)
			{
					GameClient.Instance.LoadScene("update");
			}
			else
			{
					UISystem.Instance.OnLoadOK(gameObject);
			}

	}







	
	
	/// <summary>
	/// Returns true when it opens the terms box, which happens on runs without the loginedGame key,
	/// and false otherwise so the caller logs in itself. Agreeing logs in by device ID and any
	/// other answer quits. It does not set loginedGame; SetNickInterface saves that key after
	/// registration.
	/// </summary>
	bool ShowMetroPrivacy()
	{
			if (!PlayerPrefs.HasKey("loginedGame"))
			{
					string filename = "Language/service_chs";
					
					ResourceSystem.Load(filename, delegate(Object asset) {
							TextAsset objTextAsset = asset as TextAsset;
							string htmlStr = objTextAsset.text;
							Resources.UnloadAsset(objTextAsset);
							
							UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_HtmlMsgBox", delegate(GameObject layer) {
									Agree_Cancel_HtmlMsgBox msgbox = layer.GetComponent<Agree_Cancel_HtmlMsgBox>();
									msgbox.Init(htmlStr);
									msgbox.SetCallback(delegate(int ret) {
											if (ret == 1)
											{
													UDIDLogin();
											}
											else
											{
													Application.Quit();
											}
									});
							});
					});
					return true;
			}
			
			return false;
	}

	/// <summary>
	/// Follows the same return rule with an age policy box, but agreeing saves loginedGame before
	/// logging in.
	/// </summary>
	bool ShowWP8Privacy()
	{
			if (!PlayerPrefs.HasKey("loginedGame"))
			{
					UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer) {
							Agree_Cancel_MsgBox msgbox = layer.GetComponent<Agree_Cancel_MsgBox>();
							msgbox.Init("policy_age");
							msgbox.SetCallback(delegate(int ret) {
									if (ret == 1)
									{
											PlayerPrefs.SetString("loginedGame", "true");
											UDIDLogin();
									}
									else
									{
											Application.Quit();
									}
							});
					});

					return true;
			}
			
			return false;
	}
	
	/// <summary>
	/// As written this returns false, so callers go straight to device login.
	/// </summary>
	bool ShowPrivacy()
	{
			return false;
	}
}
