/*
 * Logs in to the master server, which returns the account info and the list of game servers, and
 * later asks it to select or check a game server. MasterGameServer reads one server entry's fields
 * from its JSON. Master.Login builds a platform-specific form and posts it through
 * HttpClient.RequestUrl. On success it stores the server list and passes the user info and the
 * chosen server to UserPassportData.writeMaster. Pselect and Pcheck then send the stored account
 * and server fields back. All three go through RequestUrl, so they carry no cookie and skip
 * HttpClient's filter.
 */
using System;

using UnityEngine;
using LitJson;

/// <summary>
/// A read-only view of one game-server entry. Each property indexes its key and returns the value
/// as text.
/// </summary>
public class MasterGameServer
{
	private JsonData m_pobjData = null;
	
	public MasterGameServer(JsonData data)
	{
		m_pobjData = data;
	}
	
	public string GS_ID
	{
		get { return m_pobjData["GS_ID"].ToString(); }
	}
	
	public string GS_STATUS
	{
		get { return m_pobjData["GS_STATUS"].ToString(); }
	}
	
	public string GS_CHAT_IP
	{
		get { return m_pobjData["GS_CHAT_IP"].ToString(); }
	}
	
	public string GS_CHAT_PORT
	{
		get { return m_pobjData["GS_CHAT_PORT"].ToString(); }
	}
	
	public string GS_NAME
	{
		get { return m_pobjData["GS_NAME"].ToString(); }
	}
	
	public string GS_IP
	{
		get { return m_pobjData["GS_IP"].ToString(); }
	}
}

public static class Master
{
	public static MasterInfo m_info = null;
	/// <summary>
	/// Holds the full "list" array from the last successful login.
	/// </summary>
	public static JsonData masterServerListInfo = null;
	/// <summary>
	/// Platform token, sent as "sid" for UC and as "tokenKey" for KY. Set it through
	/// Login(callback, token) before the form is built.
	/// </summary>
	public static string token = string.Empty;
	
	public static void Login(HttpClient.OnResponse callback)
	{
		WWWForm data = new WWWForm();
		
		// The checks run in order, and only the first matching platform adds fields. YKH sends an
		// empty form.
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.QQ_MSDK))
		{
			string openid = TencentSDK.Instance.openid;
			string openkey = TencentSDK.Instance.openkey;
			string qqPayToken = TencentSDK.Instance.qqPayToken;
			data.AddField("plat", GameClient.Instance.m_strOrigin);
			data.AddField("openid", openid);
			data.AddField("openkey", openkey);
			data.AddField("qqPayToken", qqPayToken);
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.YKH))
		{
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
		{
			DebugLog.Log("Start UC MasterLogin " + UserPassportData.Plat);
			data.AddField("plat", UserPassportData.Plat);
			data.AddField("sid", token);
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
		{
			data.AddField("plat", UserPassportData.Plat);
            data.AddField("tokenKey", token);
		}
		// RequestUrl uses the full URL as given, so GameClient.Param is appended here by hand.
		HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=Plogin" + GameClient.Instance.Param, data, (Response ret) =>{
			if(ret.Success)
			{
				DebugLog.Log("MasterLogin GameServer Success!");
				JsonData gs = null;
				// The server named "current" is preferred. Otherwise the first entry of a
				// non-empty "list" array is used.
				if(ret.Data.Contains("current"))
				{
					gs = ret.Data["current"];
					masterServerListInfo = ret.Data["list"];
				}
				else if(ret.Data.Contains("list") && ret.Data["list"].IsArray && ret.Data["list"].Count > 0)
				{
					gs = ret.Data["list"][0];
					masterServerListInfo = ret.Data["list"];
				}
				else
				{
					DebugLog.LogError("no GameServer list!");
				}
				// When no server is found, nothing is written to UserPassportData, but the
				// callback still receives the successful reply.
				if(gs != null)
				{
					DebugLog.Log("uinfo: " + ret.Data["uinfo"].ToJson());
					UserPassportData.writeMaster(ret.Data["uinfo"],gs);
				}
				
			}
			else
			{
				DebugLog.Log("MasterLogin GameServer Failed!");
			}
			
			// The callback runs on both success and failure.
			if (callback != null)
				callback (ret);
		});
		DebugLog.Log("Start MasterLogin to " + GameClient.Instance.m_strMasterLoginURL);
	}

	public static void Login(HttpClient.OnResponse callback, string userid, string uname)
	{

	}

	public static void Login(HttpClient.OnResponse callback, string token)
	{
		// Stored in the static field, so it stays in place for later Login calls too.
		Master.token = token;
		Login(callback);
	}

	public static void Pselect(HttpClient.OnResponse callback)
	{
		string UDID			= GameClient.Instance.UDID;
		WWWForm data = new WWWForm();
		data.AddField("plat", UserPassportData.Plat);
		data.AddField("uin", UserPassportData.Uin);
		data.AddField("nick", UserPassportData.UserName);
		data.AddField("time", UserPassportData.Timestamp);
		data.AddField("sign", UserPassportData.Sign);
		data.AddField("GS_ID", UserPassportData.GameServerID);
		data.AddField("MUid", UserPassportData.Uid);
		
		// Pselect and Pcheck post the same fields and differ only in the "do" operation.
		HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=Pselect" +GameClient.Instance.Param, data, (Response ret) =>{
			DebugLog.Log("mpassport.php?do=Pselect bak");
			if (callback != null)
				callback (ret);
		});
		DebugLog.Log("Start Master Pselect to " + GameClient.Instance.m_strHost);
	}

	public static void Pcheck(HttpClient.OnResponse callback)
	{
		string UDID			= GameClient.Instance.UDID;
		WWWForm data = new WWWForm();
		data.AddField("plat", UserPassportData.Plat);
		data.AddField("uin", UserPassportData.Uin);
		data.AddField("nick", UserPassportData.UserName);
		data.AddField("time", UserPassportData.Timestamp);
		data.AddField("sign", UserPassportData.Sign);
		data.AddField("GS_ID", UserPassportData.GameServerID);
		data.AddField("MUid", UserPassportData.Uid);
		
		HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=Pcheck" +GameClient.Instance.Param, data, (Response ret) =>{
			DebugLog.Log("mpassport.php?do=Pcheck bak");
			if (callback != null)
				callback (ret);
		});
		DebugLog.Log("Start Master Pcheck to " + GameClient.Instance.m_strHost);
	}
}
