/*
 * Sends the game-server login for whichever account source the client is set up for. Login picks
 * one of three builders. Each builder points GameClient's host at the chosen game server and posts
 * a form of credentials, read from UserPassportData or the SPP data, through HttpClient.Request.
 * It then hands the shared Response on to the caller's callback. Request builds its URL from
 * m_strHost, so each builder must set the host before it posts.
 */
using UnityEngine;
using LitJson;

public static class GameServerLogin
{
	/// <summary>
	/// The flags are checked in the order passport, master, SPP, and only the first one that is set
	/// is used. When none is set, no request is made and the callback is never called.
	/// </summary>
	public static void Login(HttpClient.OnResponse callback)
	{
		if(GameClient.Instance.isPassport)
		{
			LoginForPassport(callback);
		}
		else if(GameClient.Instance.isMaster)
		{
			LoginForMaster(callback);
		}
		else if(GameClient.Instance.isSpp)
		{
			LoginForSPP(callback);
		}
	}

	public static void LoginForPassport(HttpClient.OnResponse callback)
	{
		string origin = GameClient.Instance.m_strOrigin;

		string UDID			= GameClient.Instance.UDID;
		string UserName		= UserPassportData.UserName;
		string Timestamp	= UserPassportData.Timestamp;

		string Key 			= UserPassportData.Key;
		string Uid			= UserPassportData.Uid;
		string Devicetoken	= string.Empty;
		// Must come before Request, which puts m_strHost in front of the operation path.
		GameClient.Instance.m_strHost = UserPassportData.GameServerIP;
		WWWForm data = new WWWForm();
		data.AddField("Udid", UDID);
		data.AddField("time", Timestamp);
		data.AddField("UserName",UserName);
		data.AddField("Origin", origin);
		data.AddField("key", Key);
		// The passport's Uid is sent under the "Password" field name.
		data.AddField("Password", Uid);
		data.AddField("Devicetoken", Devicetoken);
		// Request appends the "&v=" counter and GameClient.Param to this path. Because this is a
		// filtered request, it also sends the saved cookie and runs the registered filter on the
		// reply.
		HttpClient.Instance.Request ("login.php?do=PassportLogin", data, (Response ret) =>{
			DebugLog.Log("login.php?do=PassportLogin" + (ret.Success ? "Success" : "Failed"));
			if (callback != null)
				callback (ret);
		});
		DebugLog.Log("Start login to " + GameClient.Instance.m_strHost);
	}

	public static void LoginForMaster(HttpClient.OnResponse callback)
	{
	    DebugLog.Log ("---  01 ");
		string UDID			= GameClient.Instance.UDID;
		// Set before the request, as in the passport builder, because Request reads m_strHost.
		GameClient.Instance.m_strHost = UserPassportData.GameServerIP;
	    DebugLog.Log ("---  02 ");
		WWWForm data = new WWWForm();
		data.AddField("plat", GameClient.Instance.m_strOrigin);
		data.AddField("Udid", UDID);
		data.AddField("uin", UserPassportData.Uin);
		data.AddField("nick", UserPassportData.UserName);
		data.AddField("time", UserPassportData.Timestamp);
		data.AddField("ppsign", UserPassportData.Ppsign);
		data.AddField("Origin", GameClient.Instance.m_strOrigin);
		data.AddField("Devicetoken", string.Empty);
		data.AddField("GCM_DEVICE_ID", string.Empty);
		data.AddField("IDFA", string.Empty);
	    DebugLog.Log ("---  03 ");
		HttpClient.Instance.Request ("login.php?do=MpLogin", data, (Response ret) =>{
			DebugLog.Log("login.php?do=MpLogin" + (ret.Success ? "Success" : "Failed"));
			if (callback != null)
				callback (ret);
		});
		DebugLog.Log("Start Master MpLogin to " + GameClient.Instance.m_strHost);
	}

	public static void LoginForSPP(HttpClient.OnResponse callback)
	{
		DebugLog.Log("loginforspp gameserver login");
		string origin = GameClient.Instance.m_strOrigin;
		string UDID = string.Empty;

		string PUID = UserPassportData.m_spp_info.PUID;
		string PSign = UserPassportData.m_spp_info.PSign;
		string PTime = UserPassportData.m_spp_info.PTime;
		string PWSign = UserPassportData.m_spp_info.PWSign;
		// SPP login sends the device MAC as Udid instead of GameClient.UDID.
		UDID = GameClient.Instance.m_deviceMac;
		string Devicetoken = string.Empty;
		// The host comes from the SPP settings, not from UserPassportData.
		GameClient.Instance.m_strHost = Renbemex.SPP.m_gs_url;
		WWWForm data = new WWWForm();
		data.AddField("PUID", PUID);
		data.AddField("PSign", PSign);
		data.AddField("PTime",PTime);
		data.AddField("PWSign", PWSign);
		data.AddField("Udid", UDID);
		data.AddField("Devicetoken", Devicetoken);
		data.AddField("Origin", origin);
		// The wrapper logs the outcome and forwards the same shared Response, so the caller must
		// read it inside the callback.
		HttpClient.Instance.Request ("login.php?do=SppLogin", data, (Response ret) =>{
			DebugLog.Log("login.php?do=SppLogin" + (ret.Success ? "Success" : "Failed"));
			if (callback != null)
				callback (ret);
		});
		DebugLog.Log("Start login to " +GameClient.Instance.m_strHost);
	}
}
