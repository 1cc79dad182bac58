/*
 * Static client for the account server's "spp.php" endpoints: server list, device login, username
 * login and registration, password change and account binding. Init stores identity and locale
 * values that every request puts in its query or form. The server-list requests fill the static
 * server fields, including the game server URL written to GameClient.m_strHost. Coroutine calls
 * run on GameClient and report through SPPCallback with res -1 for transport errors, -2 for an
 * empty parse, and 0 otherwise. Successful logins hand the "puinfo" object as JSON text to
 * UserPassportData.writeSPP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;


namespace Renbemex
{
	public static class SPP

	{
			
		private static string m_sppUrl = string.Empty;
		private static string m_UDID = string.Empty ;
		private static string m_strClientType = "android";
		private static string m_strReleaseChannel = "android";
		private static string m_strGameName = "CARD-HYRZ-TEST";
		private static string m_strLocale = "ZH_CN";
		private static string m_strOrigin = "ANDROID";
		
		public static string m_defaultServerId = "1";
		public static string m_currSelectServerId = "1";
		public static string m_gs_url = string.Empty;
		public static string m_chat_url = string.Empty;
		public static string m_chat_port = string.Empty;
		/// <summary>
		/// Shared by every WWW request. Content-Type is added only in Init, so requests made before
		/// Init carry no headers.
		/// </summary>
		private static Hashtable m_hashHeaders = new Hashtable();
		/// <summary>
		/// The "data" object from the last successful server-list response.
		/// </summary>
		public static LitJson.JsonData m_serverlist_data = null;
		
		private static LitJson.JsonData m_jsonServerInfo=null;
		
		public static LitJson.JsonData ServerInfo
		{
			get{
					return m_jsonServerInfo;
			}
		}
		/// <summary>
		/// Reads "ServerName" from the matched server entry; it is empty until a server list has
		/// produced a match.
		/// </summary>
		public static string ServerName{
			get{
				if(m_jsonServerInfo != null){
					return m_jsonServerInfo["ServerName"].ToString();
				}else{
				return string.Empty;
				}
			}
		}
		
		public static void Init(string sppUrl, string udid, string clientType, string releaseChannel, string gameName, string locale, string origin)
		{
			m_sppUrl = sppUrl;
			m_UDID = udid;
			m_strClientType = clientType;
			m_strReleaseChannel = releaseChannel;
			m_strGameName = gameName;
			m_strLocale = locale;
			m_strOrigin = origin;
			m_hashHeaders["Content-Type"] = "application/x-www-form-urlencoded";
			 
			DebugLog.Log("SPP init: "+ m_sppUrl + ", " + m_UDID + ", " + m_strClientType + ", " + m_strReleaseChannel + ", " + m_strGameName + ", " + m_strLocale + ", " + m_strOrigin );
			
			// The server list is fetched at init only when GameClient.isSpp is set.
			if(GameClient.Instance.isSpp){
			
				GetServerInfo();
			}
		}
		
		public static void GetServerInfo()
		{
			GameClient.Instance.StartCoroutine(_getServerInfo());
		}
		
		private static IEnumerator _getServerInfo()
		{			
			string uri = GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=serverlist&gamename="+m_strGameName+"&lang="+m_strLocale+ "&mac=" + GameClient.Instance.m_deviceMac + "&imei=" + m_UDID;			
	                DebugLog.Log(uri);
			    WWW www = new WWW(uri, null, m_hashHeaders);
			    yield return www;
			    
			    // A transport error is only logged; no callback runs and all server fields keep
			    // their old values.
			    if(!string.IsNullOrEmpty(www.error)){
			    	DebugLog.Log("get SPP default serverInfo failed");
			    }else{
			    
			    SPPCallbackData data = new SPPCallbackData();
			    // The SPPCallbackData built here is only logged and never handed to a caller; a
			    // null parse ends the coroutine.
			    JsonData obj = HttpClient.Instance.Process(www);
			    if (obj == null)
			    {
			    	data.res = -2;
			    	data.errMsg = "www return empty";
			    	DebugLog.Log(data.errMsg);
			    	yield break;
			    }
			    
			    data.res = 0;
			    data.data = obj;
			    if (data.Success)
			    	{							
			    	
			    	DebugLog.Log(data.data["retcode"].ToString());
			    	// Server fields change only when retcode reads "0" and a non-null "data" is
			    	// present.
			    	if(data.data["retcode"].ToString().Equals("0")){
				    	if(data.data.Contains("data") && data.data["data"]!=null){
					    	m_serverlist_data = data.data["data"];
					    	LitJson.JsonData serverlist = m_serverlist_data["serverlist"];
					    	// ToJson keeps JSON quoting: a numeric 3 gives "3", but a string "3"
					    	// gives "\"3\"". The id is later compared with ServerId.ToString(), so
					    	// matching depends on the JSON types the server sends.
					    	m_defaultServerId = m_serverlist_data["defaultsid"].ToJson();
					    	m_currSelectServerId = m_defaultServerId;
					    		
					    	DebugLog.Log("getSPP serverId success: " + m_defaultServerId);
					    	// The first list entry always supplies the game server URL and chat
					    	// host, with quotes stripped. The chat port keeps its ToJson form.
					    	m_gs_url = serverlist[0]["ServerUrl"].ToJson();
					    	m_gs_url = m_gs_url.Replace("\"", string.Empty);
					    	GameClient.Instance.m_strHost = m_gs_url;
					    	DebugLog.Log("gs_url: " + m_gs_url);
					    	
					    	m_chat_url = serverlist[0]["ServerChatHost"].ToJson();
					    	m_chat_url = m_chat_url.Replace("\"", string.Empty);
					    	m_chat_port = serverlist[0]["ServerChatPort"].ToJson();
					    		
					    	// Selects the entry whose ServerId equals the current id; if none
					    	// matches, the previous entry stays.
					    	for(int i=0;i<serverlist.Count;i++){
						    	if(serverlist[i]["ServerId"].ToString().Equals(m_currSelectServerId)){
						    		m_jsonServerInfo = serverlist[i];
						    		break;
						    	}
					    	}					    		
					    }
					    
				    }
			    }
			    
			    }
		}
		

		public static void GetServerInfoByUCSid(string sid)
		{
			GameClient.Instance.StartCoroutine(_getServerInfoByUCSid(sid));
			
		}
		
		/// <summary>
		/// Fetches and parses the server list exactly as _getServerInfo does, then opens the
		/// server-list layer.
		/// </summary>
		private static IEnumerator _getServerInfoByUCSid(string sid)
		{	
				
			string uri = GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=serverlist&gamename="+m_strGameName+"&lang="+m_strLocale+ "&mac=" + GameClient.Instance.m_deviceMac + "&imei=" + m_UDID;			
			UnityEngine.Debug.Log(uri);
		    WWW www = new WWW(uri, null, m_hashHeaders);
		    yield return www;
		    
		    if(!string.IsNullOrEmpty(www.error)){
		    	DebugLog.Log("get SPP default serverInfo failed");
		    }else{
		    
		    SPPCallbackData data = new SPPCallbackData();
		    JsonData obj = HttpClient.Instance.Process(www);
		    if (obj == null)
		    {
		    	data.res = -2;
		    	data.errMsg = "www return empty";
		    	DebugLog.Log(data.errMsg);
		    	yield break;
		    }
		    
		    data.res = 0;
		    data.data = obj;
		    if (data.Success)
		    	{
		    	
		    	DebugLog.Log(data.data["retcode"].ToString());
					    if(data.data["retcode"].ToString().Equals("0")){
						    if(data.data.Contains("data") && data.data["data"]!=null){
						    	m_serverlist_data = data.data["data"];
						    	LitJson.JsonData serverlist = m_serverlist_data["serverlist"];
						    	m_defaultServerId = m_serverlist_data["defaultsid"].ToJson();
						    	m_currSelectServerId = m_defaultServerId;
						    	
						    	DebugLog.Log("getSPP serverId success: " + m_defaultServerId);
						    	m_gs_url = serverlist[0]["ServerUrl"].ToJson();
						    	m_gs_url = m_gs_url.Replace("\"", string.Empty);
						    	GameClient.Instance.m_strHost = m_gs_url;
						    	DebugLog.Log("gs_url: " + m_gs_url);
						    	
						    	m_chat_url = serverlist[0]["ServerChatHost"].ToJson();
						    	m_chat_url = m_chat_url.Replace("\"", string.Empty);
						    	m_chat_port = serverlist[0]["ServerChatPort"].ToJson();
						    	
						    	for(int i=0;i<serverlist.Count;i++){
							    	if(serverlist[i]["ServerId"].ToString().Equals(m_currSelectServerId)){
							    		m_jsonServerInfo = serverlist[i];
							    		break;
							    	}
						    	}
						    	
						    	// isNewUser is fixed to true, so the layer always opens, with an
						    	// empty default selection.
						    	bool isNewUser = true;
						    	string m_strDefaultServer = string.Empty;
						    	
						    	if(isNewUser){
			                        // The callback receives the created layer; the selection is
			                        // set before SPPInit runs.
			                        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ServerList", delegate (GameObject layer)
			                        {
			                            AccountLogin_ServerList serverListControl = layer.GetComponent<AccountLogin_ServerList>();
			                            serverListControl.SetSelect(m_strDefaultServer);
			                            serverListControl.SPPInit();
			                        });
			                    }
						    }
					    }

		    }
			}
		}

		
		public static void LoginByUdid(SPPCallback cb)
		{
			GameClient.Instance.StartCoroutine(_LoginByUdid(cb));
		}
		
		private static IEnumerator _LoginByUdid(SPPCallback cb)
		{			
			JsonData passPortCall = new JsonData ();
				
			passPortCall ["gamename"] = m_strGameName;
			passPortCall ["ServerId"] = m_defaultServerId;
			passPortCall ["lang"] = m_strLocale;
			passPortCall ["mac"] = GameClient.Instance.m_deviceMac;
		
			passPortCall ["imei"] = m_UDID;	//就是m_UDID
			passPortCall ["myp"] = m_strOrigin;
			passPortCall ["myl"] = m_strLocale;
			
			DebugLog.Log("SPP loginbyudid: " + m_strGameName + ", " + m_UDID + ", " + m_strLocale + ", " + m_strOrigin);
			
			// The login query uses the currently selected server id. myp and myl carry the origin
			// and locale.
			WWW www = new WWW(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=slogin&gamename="+m_strGameName+"&ServerId=" + m_currSelectServerId + "&lang="+m_strLocale+ "&mac=" + GameClient.Instance.m_deviceMac + "&imei=" + m_UDID + "&myp=" + m_strOrigin + "&myl=" + m_strLocale, null, m_hashHeaders);
			yield return www;
			SPPCallbackData data = new SPPCallbackData();
			// A transport error yields res -1 with the error text, invokes the callback once and
			// ends the coroutine.
			if (!string.IsNullOrEmpty(www.error))
			{
				DebugLog.Log(www.error);
				data.res = -1;
				data.errMsg = www.error;
				cb.Invoke(data);
				yield break;
			}
			
		    JsonData obj = HttpClient.Instance.Process(www);
		    if (obj == null)
		    {
		    	data.res = -2;
		    	data.errMsg = "www return empty";
		    	cb.Invoke(data);
		    	yield break;
		    }
			
			data.res = 0;
			data.data = obj;
			
			// Passport data is written only for retcode "0" with "data" present. The callback
			// still gets the response whatever the retcode, so callers must check retcode
			// themselves.
			if (data.Success)
			{
				DebugLog.Log(data.data["retcode"].ToString());
				    if(data.data["retcode"].ToString().Equals("0")){
					    if(data.data.Contains("data") && data.data["data"]!=null){
							DebugLog.Log(data.data["data"]["puinfo"].ToJson());						
							//部分的数据是json对象，需要转换
						    UserPassportData.writeSPP(data.data["data"]["puinfo"].ToJson());
					    }
					    
				    }
			}

			// cb is invoked without a null check, so callers must pass one.
			cb.Invoke(data);

		}
		
		public static void LoginByUserName(string username, string password, HttpClient.OnResponse cb)
		{
			_LoginByUserName2(username, password, cb);
		}
		
		/// <summary>
		/// Sends every field in the POST body and generates a cookie before the request. On a
		/// response without network error and with retcode "0", it stores the passport data. A null
		/// cb is allowed.
		/// </summary>
		private static void _LoginByUserName2(string username, string password, HttpClient.OnResponse cb)
		{			
			WWWForm form = new WWWForm();
			form.AddField("gamename",m_strGameName);
			form.AddField("ServerId",m_currSelectServerId);
			form.AddField("lang",m_strLocale);
			form.AddField("mac",GameClient.Instance.m_deviceMac);		
			form.AddField("imei",m_UDID);//就是m_UDID
			form.AddField("uname",username); //你输入的用户名
			form.AddField("upassword",password);   //你输入的密码
			
			HttpClient.Instance.GenCookie();            
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=login", form, (Response ret)=>
			{
				// Body is read only after NetError is ruled out.
				if(!ret.NetError && ret.Body["retcode"].ToString().Equals("0")){
					if(ret.Body.Contains("data") && ret.Body["data"]!=null){
											
						UserPassportData.writeSPP(ret.Body["data"]["puinfo"].ToJson());
					}
					    
				}
				
				if (cb!=null) { cb(ret); }
				
			});
		}
		
		
		private static IEnumerator _LoginByUserName(string username, string password, SPPCallback cb)
		{			
			JsonData passPortCall = new JsonData();
			passPortCall["callPara"] = new JsonData();
			passPortCall["callPara"]["userPassword"] = password;
			passPortCall["callPara"]["userName"] = username;
			passPortCall["callPara"]["gameName"] = m_strGameName;
			passPortCall["callPara"]["udid" ] = m_UDID;
			passPortCall["callPara"]["clientType"] = m_strClientType;
			passPortCall["callPara"]["releaseChannel"] = m_strReleaseChannel;
			passPortCall["callPara"]["locale"] = m_strLocale;
			passPortCall["serviceName"] = "login"; 
			
			
			
			
			WWWForm form = new WWWForm();
			form.AddField("upassword", password);
			WWW www = new WWW(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=login" + "&gamename="+m_strGameName+"&ServerId="+m_currSelectServerId+"&lang="+m_strLocale+"&mac=" + GameClient.Instance.m_deviceMac + "&imei=" + m_UDID + "&myp=" + m_strOrigin + "&myl=" + m_strLocale + "&uname=" + WWW.EscapeURL(username), form.data, m_hashHeaders);
			yield return www;

			SPPCallbackData data = new SPPCallbackData();

			if (!string.IsNullOrEmpty(www.error))
			{
				DebugLog.Log(www.error);
				data.res = -1;
				data.errMsg = www.error;
				cb.Invoke(data);
				yield break;
			}
			
			JsonData obj = HttpClient.Instance.Process(www, false);
			if (obj == null)
			{
				data.res = -2;
				data.errMsg = "www return empty";
				cb.Invoke(data);
				yield break;
			}
			
			data.res = 0;
			data.data = obj;

			if (data.Success && data.data["retcode"].Equals((JsonData)"0") )
			{
				if(data.data.Contains("data") && data.data["data"]!=null)
					{						
						DebugLog.Log(data.data["data"].ToJson());
						//部分的数据是json对象，需要转换
						UserPassportData.writeSPP(data.data["data"]["puinfo"].ToJson());
					}
			}
			
			cb.Invoke(data);
		}
		
		
		public static void RegistUserName(string username, string password, string serverID, HttpClient.OnResponse cb)
		{
			_RegistUserName2(username, password, serverID, cb);
		}
		
		
		private static IEnumerator _RegistUserName(string username, string password, string serverID, SPPCallback cb)
		{			
			JsonData passPortCall = new JsonData();
			passPortCall["callPara"] = new JsonData();
			passPortCall["callPara"]["userPassword"] = password;
			passPortCall["callPara"]["userName"] = username;
			passPortCall["callPara"]["gameName"] = m_strGameName;
			passPortCall["callPara"]["udid"] = m_UDID;
			passPortCall["callPara"]["clientType"] = m_strClientType;
			passPortCall["callPara"]["releaseChannel"] = m_strReleaseChannel;
			passPortCall["callPara"]["locale"] = m_strLocale;
			passPortCall["callPara"]["selGsId"] = serverID;
			passPortCall["serviceName"] = "activeGame"; 
			
			
			WWWForm form = new WWWForm();
			form.AddField("upassword", password);
			WWW www = new WWW(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=reg" + "&gamename="+m_strGameName+"&ServerId="+m_currSelectServerId+"&lang="+m_strLocale+"&mac=" + GameClient.Instance.m_deviceMac + "&imei=" + m_UDID + "&myp=" + m_strOrigin + "&myl=" + m_strLocale + "&uname=" + WWW.EscapeURL(username), form.data, m_hashHeaders);
			yield return www;

			SPPCallbackData data = new SPPCallbackData();

			if (!string.IsNullOrEmpty(www.error))
			{
				DebugLog.Log(www.error);
				data.res = -1;
				data.errMsg = www.error;
				cb.Invoke(data);
				yield break;
			}
			
			JsonData obj = HttpClient.Instance.Process(www, false);
			if (obj == null)
			{
			    data.res = -2;
			    data.errMsg = "www return empty";
			    DebugLog.Log("www return empty");
			    cb.Invoke(data);
			    yield break;
			}
			
			data.res = 0;
			data.data = obj;
			
			cb.Invoke(data);
		}
		
		
		/// <summary>
		/// Posts the login fields plus myp and myl. It stores nothing and hands the raw response to
		/// cb, which may be null.
		/// </summary>
		private static void _RegistUserName2( string username, string password, string serverID, HttpClient.OnResponse cb)
		{			
			WWWForm form = new WWWForm();
			form.AddField("gamename",m_strGameName);
			form.AddField("ServerId",m_currSelectServerId);
			form.AddField("lang",m_strLocale);
			form.AddField("mac",GameClient.Instance.m_deviceMac);		
			form.AddField("imei",m_UDID);//就是m_UDID
			form.AddField("uname",username); //你输入的用户名
			form.AddField("upassword",password);   //你输入的密码
			form.AddField("myp",m_strOrigin);
			form.AddField("myl",m_strLocale);
			
			HttpClient.Instance.GenCookie();            
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=reg", form, (Response ret)=>
			{
				
				if (cb!=null) { cb(ret); }
				
			});
		}
		
		
		public static void ChangePwd(string oldPassword, string newPassword, SPPCallback cb)
		{
			GameClient.Instance.StartCoroutine(_ChangePwd(oldPassword, newPassword, cb));
		}
		
		/// <summary>
		/// Needs UserPassportData.m_spp_info from a prior login, because PUID goes in the query.
		/// Both passwords travel in the POST body, and the parsed result is passed on without a
		/// retcode check.
		/// </summary>
		private static IEnumerator _ChangePwd(string oldPassword, string newPassword, SPPCallback cb)
		{			
			JsonData passPortCall = new JsonData();
			passPortCall["callPara"] = new JsonData();
			passPortCall["callPara"]["userPassword"] = oldPassword;
			passPortCall["serviceName"] = "changePwd"; 
			
			
			
			WWWForm form = new WWWForm();
			form.AddField("upassword", newPassword);
			form.AddField("uoldpassword", oldPassword);
			WWW www = new WWW(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=changepwd" + "&gamename="+m_strGameName+"&ServerId="+m_currSelectServerId+"&lang="+m_strLocale+"&myp=" + m_strOrigin + "&myl=" + m_strLocale + "&PUID=" + UserPassportData.m_spp_info.PUID, form.data, m_hashHeaders);
			yield return www;

			SPPCallbackData data = new SPPCallbackData();

			if (!string.IsNullOrEmpty(www.error))
			{
				DebugLog.Log(www.error);
				data.res = -1;
				data.errMsg = www.error;
				cb.Invoke(data);
				yield break;
			}
			
			JsonData obj = HttpClient.Instance.Process(www, false);
			if (obj == null)
			{
				data.res = -2;
				data.errMsg = "www return empty";
				cb.Invoke(data);
				yield break;
			}
			
			data.res = 0;
			data.data = obj;
			
			cb.Invoke(data);
		}
		
		public static void BindAccount(string username, string password, SPPCallback cb)
		{
			GameClient.Instance.StartCoroutine(_BindAccount(username, password, cb));
		}
		
		
		/// <summary>
		/// The username is URL-escaped in the query and the password goes in the POST body.
		/// Whatever the server returns is passed to cb unchecked.
		/// </summary>
		private static IEnumerator _BindAccount(string username, string password, SPPCallback cb)
		{			
			WWWForm form = new WWWForm();
			form.AddField("upassword", password);
			WWW www = new WWW(GameClient.Instance.m_strPassPortLoginURL + "spp.php?do=bind" + "&gamename="+m_strGameName+"&ServerId="+m_currSelectServerId+"&lang="+m_strLocale+"&myp=" + m_strOrigin + "&myl=" + m_strLocale + "&mac=" + GameClient.Instance.m_deviceMac + "&imei=" + m_UDID + "&uname=" + WWW.EscapeURL(username), form.data, m_hashHeaders);
			yield return www;

			SPPCallbackData data = new SPPCallbackData();

			if (!string.IsNullOrEmpty(www.error))
			{
				DebugLog.Log(www.error);
				data.res = -1;
				data.errMsg = www.error;
				cb.Invoke(data);
				yield break;
			}
			
			JsonData obj = HttpClient.Instance.Process(www, false);
			if (obj == null)
			{
				data.res = -2;
				data.errMsg = "www return empty";
				cb.Invoke(data);
				yield break;
			}
			
			data.res = 0;
			data.data = obj;
			
			cb.Invoke(data);
		}

		
	}
}
