/*
 * Drives the registration screen. On load it fetches the passport server list, or takes the server
 * from SPP, and decides whether server choice and a captcha are shown. OnRegister then checks the
 * form and picks a server from the invite code or the player's choice. It chains the captcha
 * check, the account check and registration, and ends with the game-server login. m_GameServers,
 * m_strDefaultServer, m_bNeedCaptcha and m_strCaptchaChallange are filled by the load and captcha
 * callbacks and read later by OnRegister and RegistUserName. Because each request answers through
 * a callback, every ending branch calls OnLoadOK to drop the loading state.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

using Evbebex.Renbemex;

public class AccountLogin_Register : MonoBehaviour
{
	/// <summary>
	/// Update raises the panel by this much while the invite-code field is selected, and by 100
	/// less while the captcha field is selected; with 320 that gives 320 or 220.
	/// </summary>
	public float m_fKeyboardHeight = 320;
	
	private const string m_strName = "LoginName";
	private const string m_strPassword = "LoginPassword";
	
	/// <summary>
	/// GetCaptcha appends this to the challenge URL.
	/// </summary>
	private const string m_strCaptchaKey = "YOUR_RECAPTCHA_SITE_KEY";
	
	/// <summary>
	/// The reply to this request is plain text, and GetCaptcha cuts the challenge token out of it.
	/// </summary>
	private const string m_strChallengeURL
			= "http://www.google.com/recaptcha/api/challenge?k=";		
	/// <summary>
	/// The challenge token is appended here, and the reply is read as the captcha texture.
	/// </summary>
	private const string m_strImageURL
			= "http://www.google.com/recaptcha/api/image?c=";
	
	public UIInput m_objAccount = null;
	public UIInput m_objPassword1 = null;
	public UIInput m_objPassword2 = null;
	public UIInput m_objResponse = null;
	public UIInput m_objCode = null;	
	public UILabel m_labelNowServer = null;
	public UITexture m_pobjCaptchaTex = null;
	
	/// <summary>
	/// Filled from GAME_SERVER in GetLoginGameServers. Read by SetSelect, by OnSelectServer and by
	/// the invite-code matching in OnRegister.
	/// </summary>
	private List<GameServer> m_GameServers = new List<GameServer>();
	/// <summary>
	/// Set only by SetSelect to an id found in m_GameServers. OnRegister uses it when the invite
	/// code fixes no server and selection is enabled.
	/// </summary>
	private string m_strDefaultServer = string.Empty;
	/// <summary>
	/// Raw NEED_CAPTCHA value from the server list. Only "Y" turns the captcha on.
	/// </summary>
	private string m_strCaptcha = string.Empty;
	private int m_n32DefaultServer = 0;
	
	public GameObject m_objServer = null;
	
	/// <summary>
	/// Replaced on every refresh, so the answer typed into m_objResponse has to match the latest
	/// image. CheckCaptcha and RegistUserName send it.
	/// </summary>
	private string m_strCaptchaChallange;
	
	/// <summary>
	/// Stays false unless the server list says "Y". While it is false, GetCaptcha does nothing and
	/// CheckCaptcha hands over straight away.
	/// </summary>
	protected bool m_bNeedCaptcha = false;
	
	/// <summary>
	/// Lets OnRegister fall back to m_strDefaultServer. Set in OnLoad from the platform, the
	/// language and SPP mode.
	/// </summary>
	protected bool m_bEnableUserSelectServer = false;
		
	void Awake()
	{		
		UISprite[] UIs = gameObject.transform.GetComponentsInChildren<UISprite>();

		foreach (UISprite obj in UIs)
		{
			// Only sprites from the ui_text atlas are snapped to their native pixel size; all the
			// others keep their layout size.
			if (obj.atlas.name != "ui_text")
				continue;
			
			obj.MakePixelPerfect();
		}
	}
			
	
	void OnLoad(UISystem.LoadOperation op)
	{
		op.bResetSprite = false;
		//出初始化界面，先根据平台判断是否需要显示服务器选择窗口

		//Load the login game server
		if(!GameClient.Instance.isSpp)
		{
			// The screen stays in loading until the server-list callback calls OnLoadOK. The SPP
			// branch below ends loading at once.
			op.bInLoading = true;
			
			//get game server list
			GetLoginGameServers();
		}
		else
		{
			m_labelNowServer.text = Renbemex.SPP.ServerName;
			
			UISystem.Instance.OnLoadOK(this.gameObject);
		}
		
		
		// Server choice is shown on Android and in the editor; on other platforms it is shown only
		// for the ru language. The SPP check further down then turns it on regardless.
		if(Application.platform == RuntimePlatform.Android || Application.isEditor)
		{	
			m_objServer.gameObject.SetActive(true);
			m_bEnableUserSelectServer = true;
		}
		else
		{
			if (GameClient.Instance.m_strLanguage == "ru")
			{
				m_objServer.gameObject.SetActive(true);
				m_bEnableUserSelectServer = true;
			}
			else
			{
				m_objServer.gameObject.SetActive(false);
				m_bEnableUserSelectServer = false;
			}
		}
		
		//SPP也需要显示选择服务器
		if(GameClient.Instance.isSpp)
		{
			m_objServer.gameObject.SetActive(true);
			m_bEnableUserSelectServer = true;
		}
		
	}
	
	//获取服务器列表，等回调成功
	void GetLoginGameServers()
	{
		// OnLoadOK runs first, so every outcome ends loading. A non-zero returnCode, a missing
		// returnObjs or a failed request each shows a message and leaves the screen through
		// Backward.
		Renbemex.PassPort.GetServerList(callback =>
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			
			if (callback.Success)
			{
					//所有的请求完成，回调正确。
					
					Debug.Log(callback.data.ToJson());
					// The returnCode is compared with the string "0". Any other value becomes a
					// passport_<code> text key, for example passport_60022.
					if (!callback.data["returnCode"].Equals("0"))
					{
						//请求返回不正确
						RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
						//因为服务器列表也是要从这里获取的，所以请重新登录
						UISystem.Instance.Backward(this.gameObject);
								
					}
					else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
					{
							//NEED_CAPTCHA是否启用验证码
							if (callback.data["returnObjs"].Contains("NEED_CAPTCHA"))
							{							
								m_strCaptcha = callback.data["returnObjs"]["NEED_CAPTCHA"].ToString();
							}
							
							// If NEED_CAPTCHA is absent, m_strCaptcha stays empty and the captcha
							// stays off.
							if (m_strCaptcha == "Y") 
							{
								//使用验证码
								m_bNeedCaptcha = true;
								//启用验证码，同时要加载验证码图片
								m_pobjCaptchaTex.transform.parent.gameObject.SetActive(true);
								// The captcha panel is turned on before its first image is
								// requested.
								GetCaptcha();
							}
							//服务器列表，玩家可以选择
							if (callback.data["returnObjs"].Contains("GAME_SERVER"))
							{
								string str = callback.data["returnObjs"]["GAME_SERVER"].ToString();
								
								// GAME_SERVER holds a JSON array encoded as a string, so it is
								// parsed a second time. Each element becomes one GameServer.
								LitJson.JsonData jd = LitJson.JsonMapper.ToObject(str);
								
								for (int i = 0; i < jd.Count; ++i)
								{
								  GameServer serv = new GameServer(jd[i]);
									
								  this.m_GameServers.Add(serv);
								}
								
								//没有服务器就屏蔽服务器选择窗口
								if (jd.Count == 0)
								{
									// An empty list hides the selector even if OnLoad turned it
									// on, but m_bEnableUserSelectServer keeps its value.
									m_objServer.gameObject.SetActive(false);
								}
							}
							else
							{
								m_objServer.gameObject.SetActive(false);
							}

							if (callback.data["returnObjs"].Contains("RECOMMENT_SERVER_ID"))
							{
								// This runs after the list is built because SetSelect looks the id
								// up in m_GameServers. An unknown id leaves m_strDefaultServer
								// empty.
								SetSelect(callback.data["returnObjs"]["RECOMMENT_SERVER_ID"].ToString());
							}
					}
					else
					{
						DebugLog.Log("Error: PassPort Account Error!");
						//获取服务器报错
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
						{
							Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
							
							//通讯出错
							msgBox.Init("http_io", "dialog_sclose");
						});
						//因为服务器列表也是要从这里获取的，所以请重新登录
						UISystem.Instance.Backward(this.gameObject);
					}				
				}
			    else
				{
					//获取服务器报错
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
						
						//通讯出错
						msgBox.Init("http_io", "dialog_sclose");
					});
					//因为服务器列表也是要从这里获取的，所以请重新登录
					UISystem.Instance.Backward(this.gameObject);
				}

		});
	}
	
	/// <summary>
	/// Fetches a challenge token, then its image; the collider stays off until the new image is
	/// shown or the challenge fails, so taps cannot request overlapping refreshes. Nothing is
	/// fetched while no captcha is in use.
	/// </summary>
	private void GetCaptcha()
	{
		if (!m_bNeedCaptcha)
		{
			return;
		}
		//获取验证码
		//关掉Collider，不让玩家点击验证码图片
		if (m_pobjCaptchaTex.collider != null)
		{
			m_pobjCaptchaTex.collider.enabled = false;
		}
		
		//请求验证码
		HttpClient.Instance.RequestUrl(m_strChallengeURL + m_strCaptchaKey, delegate(WWW www)
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				if (m_pobjCaptchaTex.collider != null)
				{
					m_pobjCaptchaTex.collider.enabled = true;
				}
				return;
			}
			
			string strResponse = www.text;
			
			// The token is the text between "challenge : '" and the next "',". For example, a
			// reply containing challenge : 'abc', gives abc.
			int n32Begin = strResponse.IndexOf("challenge : '");
			
			n32Begin += ("challenge : '").Length;
			
			int n32End = strResponse.IndexOf("',", n32Begin);
			
			m_strCaptchaChallange = strResponse.Substring(n32Begin,  n32End - n32Begin);
			
			//获取图像
			HttpClient.Instance.RequestUrl(m_strImageURL + m_strCaptchaChallange, delegate(WWW www2)
			{
				if (!string.IsNullOrEmpty(www2.error))
				{
					// A failed image request starts over with a new challenge instead of retrying
					// the same token. The collider stays off while it does.
					GetCaptcha();
					return;
				}
				
				m_pobjCaptchaTex.mainTexture = www2.texture;
				m_pobjCaptchaTex.MakePixelPerfect();
				
				if (m_pobjCaptchaTex.collider == null)
				{
					// A collider is added with the first image so that the image can take taps;
					// later refreshes reuse it.
					NGUITools.AddWidgetCollider(m_pobjCaptchaTex.gameObject);
				}
				
				m_pobjCaptchaTex.collider.enabled = true;
			});
		});
	}
	
	/// <summary>
	/// Runs cb on the next tick once the captcha is accepted or not in use. On empty input, a
	/// non-zero returnCode or a failed request, it ends loading and shows a message, and cb is not
	/// called.
	/// </summary>
	private void CheckCaptcha(Callback cb)
	{
		//是否需要Captcha
		if (!m_bNeedCaptcha)
		{
			//进入游戏
			GameClient.Instance.NextTick(cb);
			
			return;
		}
		
		string str = m_objResponse.text;
		
		if (string.IsNullOrEmpty(str))
		{
			//请输入验证码
			RenbemexSDK.ShowAlphaMsgBox("passport_60022");
			// OnRegister showed loading before calling this method, so every early exit here has
			// to end it.
			UISystem.Instance.OnLoadOK(this.gameObject);
			return;
		}
		
		Renbemex.PassPort.CheckCaptcha(m_strCaptchaChallange, str, callback =>
		{
			//验证码完成的请求
			if(callback.Success)
			{
				if (!callback.data["returnCode"].Equals("0"))
				{
					//1、出错
					UISystem.Instance.OnLoadOK(this.gameObject);
					RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
					
				}
				else
				{
					//2、确认成功，进入游戏
					GameClient.Instance.NextTick(cb);
				}
			}
			else
			{
				//3、通信出错
				UISystem.Instance.OnLoadOK(this.gameObject);				
				//通讯出错
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
				{
					Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
					
					msgBox.Init("http_io", "dialog_sclose");
				});
			}
		});
	}
	
	
	/// <summary>
	/// On UC and KY platforms the choice is ignored; in SPP mode it becomes SPP's selected server;
	/// otherwise an id absent from m_GameServers leaves the current choice unchanged.
	/// </summary>
	public void SetSelect(string id)
	{
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
		{
			
		}
		else if(GameClient.Instance.isSpp)
		{
			LitJson.JsonData servers = Renbemex.SPP.m_serverlist_data["serverlist"];
			for (int i = 0; i < servers.Count; i++)
			{
				if (servers[i]["ServerId"].ToString().Equals(id))
				{
					// There is no break here, so if ids repeat, the last matching entry sets the
					// label.
					Renbemex.SPP.m_currSelectServerId = id;
					m_labelNowServer.text = servers[i]["ServerName"].ToString();
				}
			}
		}
		else
		{
			
			GameServer[] serverlist = m_GameServers.ToArray();
			foreach(GameServer obj in serverlist)
			{
				if (obj.gsId .Equals( id))
				{
					m_strDefaultServer = id;
					m_labelNowServer.text = obj.gsName;	
					break;
				}
			}
		}
	}
		
	/// <summary>
	/// Runs every frame and keeps the x and z position. It sets y from whichever input is selected
	/// and returns it to 0 once neither field is selected.
	/// </summary>
	void Update()
	{
		Vector3 pos = this.transform.localPosition;
		
		if (m_objCode.selected)
		{						
			pos.y = m_fKeyboardHeight;
		}
		else if (m_objResponse.selected)
		{
			pos.y = m_fKeyboardHeight - 100;
		}
		else
		{
			pos.y = 0;
		}
		this.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Opens the server list layer and hands it the current default, so that AddServer can mark it.
	/// In SPP mode the list is built from SPP data, otherwise from m_GameServers. The list reports
	/// a new choice back by broadcasting SetSelect.
	/// </summary>
	void OnSelectServer()
	{
		UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ServerList", delegate(GameObject layer){
		
			AccountLogin_ServerList serverList = layer.GetComponent<AccountLogin_ServerList>();
			
			serverList.SetSelect(m_strDefaultServer);
			
			if(GameClient.Instance.isSpp)
			{
				serverList.SPPInit();
			}
			else
			{
				serverList.Init(m_GameServers);
			}
		});
	}
	
	/// <summary>
	/// Checks the fields in a fixed order and stops at the first one that fails: account, length,
	/// e-mail pattern, password, length, confirmation. It then resolves a server and chains
	/// CheckCaptcha, CheckGameActivatedByUdid and RegistUserName.
	/// </summary>
	void OnRegister()
	{
		string name = m_objAccount.text;
		if (string.IsNullOrEmpty(name))
		{
			//请输入帐号
			RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
			return;
		}
				
		// Length counts characters, so "abc" is rejected and "abcd" passes.
		if (name.Length < 4)
		{
			//用户名长度至少4位
			RenbemexSDK.ShowAlphaMsgBox("passport_nameLength");
			return;
		}
		
		//邮箱格式前端先验证
	    System.Text.RegularExpressions.Regex reg
            = new System.Text.RegularExpressions.Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
        if (!reg.IsMatch(name))
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				
				msgBox.setInfoText("请输入合法的邮箱地址");
			});
			return;
		}
		
		string password1 = m_objPassword1.text;
		if (string.IsNullOrEmpty(password1))
		{
			//请输入密码
			RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
			return;
		}
		
		
		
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
		//passport_pwdNotSame
		if (!password1.Equals(password2))
		{
			RenbemexSDK.ShowAlphaMsgBox("passport_pwdNotSame");
			return;
		}
		
		//到此已经验证了，结果:有登陆名、有登陆密码、两次密码输入一致。
		//开始验证邀请码(这是SPP不存在的)
		if (GameClient.Instance.isSpp)
		{
			//SPP直接进入注册
			RegistUserName(name, password1, Renbemex.SPP.m_currSelectServerId, string.Empty, string.Empty);
			// SPP mode skips the invite code and captcha and registers with the server already
			// selected in SPP.
			return;
        }
		
		string code = m_objCode.text;
		//邀请码
		string serverID = null;
		if (!string.IsNullOrEmpty(code))
		{
			//输入了邀请码，激活码的前三位是相应服务器的key。根据 Common.GenerateGSKey(p.gsId) 验证邀请码
			string shortKey = string.Empty;
			string realKey = string.Empty;
			
			// A code of 9 or more characters is split into a 3-character server key and the real
			// code. For example, a 12-character code gives characters 0 to 2 as shortKey and the
			// remaining 9 as realKey. Shorter codes have no key and map to a fixed server id.
			if (code.Length >= 9)
			{
				shortKey = code.Substring(0,3);
				realKey = code.Substring(3);
				
			}
			else
			{
				//如果只是邀请码，就设置为安卓主服
				serverID = "1004712903";
				
				realKey = code;
			}
			
			//验证邀请码里面包含的服务器编号
			bool hasServer = false;
			
			GameServer[] serverlist = m_GameServers.ToArray();
				
			// Without a short key, only the fixed id is looked for. With one, each server's
			// GenerateGSKey is compared, and the first match sets serverID.
			foreach (GameServer obj in serverlist)
			{
				if (shortKey == "")
				{
					if (obj.gsId == serverID)
					{
						hasServer = true;
						break;
					}
					
					continue;
				}
				
				if (Common.GenerateGSKey(obj.gsId) == shortKey)
				{
					serverID = obj.gsId;
					
					hasServer = true;
					break;
				}
			}
			if (!hasServer)
			{
				// An unmatched short key is rejected only when there are servers to check against.
				// Otherwise serverID is cleared, so the fallback below decides.
				if (!string.IsNullOrEmpty(shortKey) &&  serverlist.Length > 0)
				{
					//激活码有激活码头
					RenbemexSDK.ShowAlphaMsgBox("passport_errcode");
					return;
				}
				else
				{
					//兼容老激活码
					serverID = null;
				}
			}
		}
		
		//邀请码是空的，而且可以选择服务器
		if (string.IsNullOrEmpty(serverID) && (m_bEnableUserSelectServer) )
		{
			// When selection is disabled and the code fixed nothing, serverID stays null or empty.
			serverID = m_strDefaultServer;
		}


		// Loading stays up through the chained requests, and each of their end paths calls
		// OnLoadOK.
		UISystem.Instance.ShowLoading(this.gameObject);
		//验证验证码
		CheckCaptcha(delegate()
		{
			DebugLog.Log("Captcha check ok!");
			// Branches on returnCode. 0 shows passport_90102 and loads a new captcha. 90204
			// registers at once. 90405 asks for confirmation first. Any other code, or a non-zero
			// res, shows a communication error.
			Renbemex.PassPort.CheckGameActivatedByUdid(name, callback =>
			{
				//判断是否有这个账号有用来注册
				if (callback.res == 0)
				{
					if (callback.data["returnCode"].Equals("0"))
					{
						UISystem.Instance.OnLoadOK(this.gameObject);
						RenbemexSDK.ShowAlphaMsgBox("passport_90102");
						GetCaptcha();
					}
					else if (callback.data["returnCode"].Equals("90204"))
					{
						//注册用户
						RegistUserName(name, password1, serverID, m_strCaptchaChallange, m_objResponse.text);
					}
					else if (callback.data["returnCode"].Equals("90405"))
					{
						UISystem.Instance.OnLoadOK(this.gameObject);
						//如果用户存在账号信息时，做出的提示
						UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
						{
							Agree_Cancel_MsgBox msgBox = layer.GetComponent<Agree_Cancel_MsgBox>();
				
							msgBox.Init("passport_tishi");
							msgBox.SetCallback(delegate(int ret)
							{
								if (ret == 1)
								{
									// Loading is shown again because OnLoadOK ended it before the
									// dialog opened. ret 1 registers; any other value only
									// dismisses.
									UISystem.Instance.ShowLoading(this.gameObject);
									RegistUserName(name, password1, serverID, m_strCaptchaChallange, m_objResponse.text);
								}
								else
								{
									UISystem.Instance.OnLoadOK(this.gameObject);
								}
							});
						});
					}
					else
					{
						//2、其他出错
						UISystem.Instance.OnLoadOK(this.gameObject);						
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
						{
							Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
							
							msgBox.Init("http_io", "dialog_sclose");
						});
					}
				}
				else
				{
					//3、 通信出错
					UISystem.Instance.OnLoadOK(this.gameObject);
					
					//通讯出错
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
						
						msgBox.Init("http_io", "dialog_sclose");
					});
				}
			});
									
			
				
		});
	}

	/// <summary>
	/// SPP and passport replies differ in shape: retcode, message and Body on one side, returnCode,
	/// returnObjs and data on the other. Both save the returned account data and then log into the
	/// game server through OnLogin. A success with no data retries ReLoginPassPort after 3 seconds.
	/// Passport failures also load a new captcha.
	/// </summary>
	private void RegistUserName(string username, string password, string serverID, string challenge, string captcha)
	{
		if(GameClient.Instance.isSpp)
		{
			Renbemex.SPP.RegistUserName(username, password, serverID, callback=>{
					if(callback.NetError == false)
					{
						
						if (!callback.Body["retcode"].ToString().Equals("0"))
						{
							//1、出错
							UISystem.Instance.OnLoadOK(this.gameObject);
							
							UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
							{
								Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
								
								msgBox.setInfoText(callback.Body["message"].ToString() );
								
							});
							
						}
						else if (callback.Body.Contains("data") && callback.Body["data"] != null)
						{
							//2、注册成功，对数据进行处理
							
							//创建账号的时候，服务器会返回玩家信息，这个信息要保存起来，因为后面切换账号需要使用。
							DebugLog.Log(callback.Body["data"]["puinfo"].ToJson());
							//保存登陆返回数据
							UserPassportData.writeSPP(callback.Body["data"]["puinfo"].ToJson());
							
							GameServerLogin.Login(new HttpClient.OnResponse(this.OnLogin));
						}
						else
						{
							//3、通信出错
							
							DebugLog.Log("Wait for 3 seconds to relogin");
							// Invoke finds the method by its name string, so renaming
							// ReLoginPassPort would break this call without a compile error.
							Invoke("ReLoginPassPort", 3);
						}
					}
					else
					{
						UISystem.Instance.OnLoadOK(this.gameObject);
						
						//通讯出错
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
						{
							Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
							
							msgBox.Init("http_io", "dialog_sclose");
						});
					}
				});
		}
		else
		{
			Renbemex.PassPort.RegistUserName(username, password, serverID, challenge, captcha, callback =>
			{
				if (callback.Success)
				{
					if (!callback.data["returnCode"].Equals("0"))
					{
						//1、出错
						UISystem.Instance.OnLoadOK(this.gameObject);
						
						RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
		
						//刷新验证码
						GetCaptcha();
						
					}
					else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
					{
						//2、注册成功，对数据进行处理
						
						//创建账号的时候，服务器会返回玩家信息，这个信息要保存起来，因为后面切换账号需要使用。
						//保存登陆返回数据
						savePassPort(callback.data["returnObjs"]);
						GameServerLogin.Login(new HttpClient.OnResponse(this.OnLogin));
					}
					else
					{
						//3、没有返回数据，重新登陆
						DebugLog.Log("Wait for 3 seconds to relogin");
						Invoke("ReLoginPassPort", 3);
					}
				}
				else
				{
					UISystem.Instance.OnLoadOK(this.gameObject);
					//通讯错误
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
						
						msgBox.Init("http_io", "dialog_sclose");
					});
					
					//刷新验证码
					GetCaptcha();
					
				}
			});
		}
	}
	
	/// <summary>
	/// Logs in with the current contents of the account and first password fields. It schedules
	/// itself again every 3 seconds for as long as success replies come back without returnObjs.
	/// </summary>
	private void ReLoginPassPort()
	{
		string username = m_objAccount.text;
		string password = m_objPassword1.text;

		//登陆异常调用这个
		Renbemex.PassPort.LoginByUserName(username, password, callback =>
		{
			if (callback.Success)
			{
				if (!callback.data["returnCode"].Equals("0"))
				{
					//1、出错
					UISystem.Instance.OnLoadOK(this.gameObject);
					
					RenbemexSDK.ShowAlphaMsgBox("passport_" + callback.data["returnCode"].ToString());
				}
				else if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
				{
					//2、登陆成功，对数据进行处理
					savePassPort(callback.data["returnObjs"]);
					GameServerLogin.Login(new HttpClient.OnResponse(this.OnLogin));
				}
				else
				{
					//3、通信出错
					Invoke("ReLoginPassPort", 3);
				}
			}
			else
			{
				UISystem.Instance.OnLoadOK(this.gameObject);
				//通讯错误
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
				{
					Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
					
					msgBox.Init("http_io", "dialog_sclose");
				});
			}
		});
	}	
	
	/// <summary>
	/// Adds the invite code to the account data without its 3-character server key, using the same
	/// 9-character rule as OnRegister, then stores the data. A 10-character code stores its last 7
	/// characters. An empty code leaves invite_code unset.
	/// </summary>
	private void savePassPort(LitJson.JsonData pp)
	{
		string code = m_objCode.text;

		if (!string.IsNullOrEmpty(code))
		{
			string realKey = string.Empty;
			
			if (code.Length >= 9)
			{
				realKey = code.Substring(3);
			}
			else
			{
				realKey = code;
			}
			
			pp["invite_code"] = realKey;
			
		}
		
		//保存账户相关的参数
		UserPassportData.writePassPort(pp.ToJson());
	}
	
	private void OnChangeCaptcha()
	{
		GetCaptcha();
	}
	
	/// <summary>
	/// Ends loading first. An isSetNick of 0 requests user info, which leads to the update scene.
	/// Any other value opens the nickname layer. int.Parse throws if isSetNick is not an integer
	/// string.
	/// </summary>
	private void OnLogin(Response ret)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		if (!ret.Success)
		{//不成功
			DebugLog.Log("Login Game Server Failed!");
			return;
		}
		
		if(int.Parse(ret.Data["isSetNick"].ToString()) == 0)
		{
			DebugLog.Log("isSetNick 0, prepare to change scene");
			HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1", null, new HttpClient.OnResponse(this.OnCheckVersion));
		}
		else
		{
			UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
		}
	}
	
	private void OnCheckVersion(Response ret)
	{
		// A failed request changes nothing, and loading was already ended in OnLogin.
		if(ret.Success)
		{
			//进入游戏场景
		    GameClient.Instance.LoadScene("update");
		}
	}
	
	private void OnReturn()
	{
    	UISystem.Instance.Backward(this.gameObject);
	}
}
