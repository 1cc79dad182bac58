/*
 * Sends account, login and payment requests to the passport service and hands each reply back
 * through a callback. Init has to run first: it stores the device and client settings that
 * CallPara copies into every request, plus the default URL and the JSON header. Each public method
 * adds its own fields to a fresh CallPara object. Call wraps them with the service name and starts
 * _Call as a coroutine on GameClient's instance, and _Call posts the body and fills the
 * CallbackData. The UDID and token logins go through CallAndSave, which also stores the account
 * data of a successful reply.
 */
using System.Collections;
using LitJson;
using UnityEngine;

namespace Renbemex
{
	/// <summary>
	/// Client of the passport service: each call posts {"serviceName", "callPara"} as JSON to the
	/// passport URL with its own WWW, as SPP does, and answers a CallbackData whose data is the reply
	/// ({"returnCode", "returnObjs"}); res stays -1 when nothing came back, and the caller shows it.
	/// </summary>
	public static class PassPort
	{
		public delegate void OnCallback(CallbackData data);

		private static string m_strUrl = string.Empty;
		private static string m_UDID = string.Empty;
		private static string m_strClientType = string.Empty;
		private static string m_strReleaseChannel = string.Empty;
		private static string m_strGameName = string.Empty;
		private static string m_strLocale = string.Empty;
		private static string m_strOrigin = string.Empty;
		/// <summary>
		/// One header table shared by every request; Init fills it, so a request sent before Init
		/// goes out without the JSON content type.
		/// </summary>
		private static Hashtable m_hashHeaders = new Hashtable();

		public static void Init(string url, string udid, string clientType, string releaseChannel, string gameName, string locale, string origin)
		{
			m_strUrl = url;
			m_UDID = udid;
			m_strClientType = clientType;
			m_strReleaseChannel = releaseChannel;
			m_strGameName = gameName;
			m_strLocale = locale;
			m_strOrigin = origin;
			m_hashHeaders["Content-Type"] = "application/json";
		}

		/// <summary>
		/// Builds a new object on each call, so the fields a method adds never reach another
		/// request.
		/// </summary>
		private static JsonData CallPara()
		{
			JsonData para = new JsonData();
			para["gameName"] = m_strGameName;
			para["udid"] = m_UDID;
			para["clientType"] = m_strClientType;
			para["releaseChannel"] = m_strReleaseChannel;
			para["locale"] = m_strLocale;
			para["origin"] = m_strOrigin;
			return para;
		}

		/// <summary>Posts to the login passport, or to the given URL (the pay passport).</summary>
		private static void Call(string serviceName, JsonData para, OnCallback cb, string url = null)
		{
			JsonData call = new JsonData();
			call["serviceName"] = serviceName;
			call["callPara"] = para;
			// A null url falls back to the passport URL given to Init.
			GameClient.Instance.StartCoroutine(_Call(url ?? m_strUrl, call, cb));
		}

		private static IEnumerator _Call(string url, JsonData call, OnCallback cb)
		{
			// The body is the UTF-8 JSON text of {"serviceName", "callPara"}; passing post data
			// makes WWW send a POST.
			WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(call.ToJson()), m_hashHeaders);
			yield return www;
			CallbackData data = new CallbackData();
			// A transport error leaves data unset and only records the message; otherwise res is 0
			// when HttpClient could read the reply and -2 when it gave null.
			if (!string.IsNullOrEmpty(www.error))
			{
				DebugLog.Log(www.error);
				data.errMsg = www.error;
			}
			else
			{
				data.data = HttpClient.Instance.Process(www);
				data.res = data.data != null ? 0 : -2;
			}
			// The callback runs on both paths, so the caller hears back once the request ends.
			cb(data);
		}

		/// <summary>
		/// A successful reply's returnObjs are the account's login data and are saved at once.
		/// </summary>
		private static void CallAndSave(string serviceName, JsonData para, OnCallback cb)
		{
			Call(serviceName, para, delegate(CallbackData data)
			{
				// Saves only when the call got through, returnCode is "0" and returnObjs is
				// present and not null; the callback runs afterwards in every case, so on success
				// it can already read the saved login data.
				if (data.Success && data.data["returnCode"].ToString() == "0" && data.data.Contains("returnObjs") && data.data["returnObjs"] != null)
				{
					UserPassportData.writePassPort(data.data["returnObjs"].ToJson());
				}
				cb(data);
			});
		}

		public static void LoginByUdid(OnCallback cb)
		{
			CallAndSave("loginByUdid", CallPara(), cb);
		}

		public static void LoginByToken(string platform, string token, OnCallback cb)
		{
			JsonData para = CallPara();
			para["platform"] = platform;
			para["token"] = token;
			CallAndSave("loginByToken", para, cb);
		}

		public static void LoginByUserName(string username, string password, OnCallback cb)
		{
			JsonData para = CallPara();
			para["userName"] = username;
			para["userPassword"] = password;
			// Unlike the UDID and token logins, this goes through Call and saves nothing itself.
			Call("login", para, cb);
		}

		public static void GetServerList(OnCallback cb)
		{
			Call("getServerList", CallPara(), cb);
		}

		public static void CheckCaptcha(string challenge, string response, OnCallback cb)
		{
			JsonData para = CallPara();
			para["challenge"] = challenge;
			para["response"] = response;
			Call("checkCaptcha", para, cb);
		}

		public static void CheckGameActivatedByUdid(string username, OnCallback cb)
		{
			JsonData para = CallPara();
			para["userName"] = username;
			Call("checkGameActivated", para, cb);
		}

		public static void RegistUserName(string username, string password, string serverID, string challenge, string captcha, OnCallback cb)
		{
			JsonData para = CallPara();
			para["userName"] = username;
			para["userPassword"] = password;
			// Null arguments become empty strings, so the keys are still sent.
			para["selGsId"] = serverID ?? string.Empty;
			para["challenge"] = challenge ?? string.Empty;
			para["captcha"] = captcha ?? string.Empty;
			Call("activeGame", para, cb);
		}

		public static void BindAccount(string username, string password, OnCallback cb)
		{
			JsonData para = CallPara();
			// The uid is read from the saved passport data at call time, so it is the uid of the
			// last saved login.
			para["uid"] = UserPassportData.Uid;
			para["userName"] = username;
			para["userPassword"] = password;
			Call("bindAccount", para, cb);
		}

		public static void ChangePwd(string oldPassword, string newPassword, OnCallback cb)
		{
			JsonData para = CallPara();
			para["uid"] = UserPassportData.Uid;
			para["userPassword"] = oldPassword;
			para["newPassword"] = newPassword;
			Call("changePwd", para, cb);
		}

		public static void ForgetPwd(string username, OnCallback cb)
		{
			JsonData para = CallPara();
			para["userName"] = username;
			Call("forgetPwd", para, cb);
		}

		public static void YiBaoPay(string cardNo, string cardPwd, string amount, string productId, string cardName, OnCallback cb)
		{
			JsonData para = CallPara();
			para["uid"] = UserPassportData.Uid;
			para["cardNo"] = cardNo;
			para["cardPwd"] = cardPwd;
			para["amount"] = amount;
			para["productId"] = productId;
			para["cardName"] = cardName;
			// Posts to the pay URL held by GameClient instead of the login passport URL.
			Call("yibaoPay", para, cb, GameClient.Instance.m_strPassPortPayURL);
		}
	}
}
