/*
 * Posts forms and JSON to game and outside servers from Unity coroutines and turns the replies
 * into parsed JSON. Request, Request2, RequestUrl and RequestUrlJson build a URL and start Post,
 * Post2 or PostUrlJson. Each of these waits for the WWW, decodes the body through Process, wraps
 * it in Response or Response2, and calls the registered error handlers or filters before the
 * caller's callback. A single Response and a single Response2 are reused for every reply and
 * cleared after the callbacks run. A cookie taken from filtered replies is kept and sent again on
 * later requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using UnityEngine;
using ICSharpCode.SharpZipLib.GZip;
using Renbemex;

/// <summary>
/// Wraps one parsed reply. The server reports success either with "status" 1 or with "ret" 0, and a
/// pending new version overrides both.
/// </summary>
public class Response
{
	private JsonData m_pobjData = null;
	private string m_strwwwError = null;
	public string m_strRequestURL = null;
	public bool HasNewVersion = false;
	public Response()
	{
	}

	public void Init(JsonData ret)
	{
		// For every other property, a null body means a transport-level failure, so an error text
		// is stored even though HTTP succeeded.
		if (ret == null)
		{
			DebugLog.LogError("HTTP 200 OK but no data");
			m_strwwwError = "HTTP 200 OK but no data";
		}
		m_pobjData = ret;		
	}

	public void Init(string wwwError)
	{
		m_pobjData = null;
		m_strwwwError = wwwError;
		HasNewVersion = false;
	}
	
	public int Status
	{
		get
		{
			// Missing data or a missing "status" key gives 0, which never counts as success on its
			// own.
			return (NetError || !m_pobjData.Contains("status")) ? 0 : int.Parse(m_pobjData["status"].ToString());
		}
	}
	
	public int Ret
	{
		get
		{
			return (NetError || !m_pobjData.Contains("ret")) ? -1 : int.Parse(m_pobjData["ret"].ToString());
		}
	}
	
	public bool NetError
	{
		get
		{
			return m_pobjData == null;
		}
	}
	
	public bool Success
	{
		get
		{
			// Either code is enough. For example, {"ret":0} gives Status 0 and Ret 0, so Success
			// is true, and {"status":1,"ret":5} is also a success.
			return (Status == 1 || Ret == 0) && !HasNewVersion;
		}
	}
	
	public JsonData Body
	{
		get { return m_pobjData; }
	}
	
	public JsonData Data
	{
		get 
		{ 
			// Returns null on any failure, so callers can test Data in place of Success.
			return Success ? m_pobjData["data"] : null;
		}
	}
	
	public string ErrorMessage
	{
		get
		{
			if (Success)
				return string.Empty;
			
			// On a network error the stored text is returned, and that text is null when Post
			// reported an empty reply.
			if (NetError)
				return m_strwwwError;
			
			// "message" is preferred over "msg".
			if (m_pobjData.Contains("message"))
				return m_pobjData["message"].ToString();
			
			if (m_pobjData.Contains("msg"))
				return m_pobjData["msg"].ToString();
			
			return "Unkown error.";
		}
	}

	public string ErrorType 
	{
		get
		{
			if(Success || NetError)
				return string.Empty;

			if(!m_pobjData.Contains("type"))
				return string.Empty;

			return m_pobjData["type"].ToString();
		}

	}

	public JsonData Version
	{
		get
		{
			return m_pobjData.Contains("version") ? m_pobjData["version"] : null;
		}
	}

	public JsonData Achievements
	{
		get
		{
			return m_pobjData.Contains("AchievementInfos") ? m_pobjData["AchievementInfos"] : null;
		}
	}
	
	public DateTime ServerTime
	{
		get
		{
			if (m_pobjData.Contains("servertime"))
			{
				// Expects six dash-separated integers in the order DateTime's constructor takes
				// them: year, month, day, hour, minute, second. Without the key, the device's
				// local time is returned.
				string[] tmp = m_pobjData["servertime"].ToString().Split('-');
				return new DateTime(int.Parse(tmp[0]), int.Parse(tmp[1]), int.Parse(tmp[2]), int.Parse(tmp[3]), int.Parse(tmp[4]), int.Parse(tmp[5]));
			}
			return DateTime.Now;
		}
	}
	
	public bool IsServerTime
	{
		get
		{
			return m_pobjData.Contains("servertime");
		}
	}

	public string ToJson()
	{
		return m_pobjData.ToJson();
	}
}

/// <summary>
/// A simpler reply wrapper for Request2, where only "ret" 0 counts as success.
/// </summary>
public class Response2
{
	private JsonData m_pobjData = null;
	private string m_strwwwError = null;
	public string m_strRequestURL = null;
	public Response2()
	{
	}
	
	
	public void Init(JsonData ret)
	{
		if (ret == null)
		{
			DebugLog.LogError("HTTP 200 OK but no data");
			m_strwwwError = "HTTP 200 OK but no data";
		}
		m_pobjData = ret;		
	}
	
	public void Init(string wwwError)
	{
		m_pobjData = null;
		m_strwwwError = wwwError;
	}

	
	public int Ret
	{
		get
		{
			// A missing "ret" gives -1, as in Response. Success checks for null before reading it.
			return m_pobjData.Contains("ret") ? (int)m_pobjData["ret"] : -1;
		}
	}
	
	public bool Success
	{
		get
		{
			return m_pobjData != null && Ret == 0;
		}
	}
	public bool NetError
	{
		get
		{
			return m_pobjData == null;
		}
	}
	
	public JsonData Data
	{
		get { return m_pobjData; }
	}
	public string ToJson()
	{
		return m_pobjData.ToJson();
	}
}

public class HttpClient : MonoBehaviour
{
	public delegate void OnResponse(Response ret);
	public delegate void OnResponse2(Response2 ret);
	public delegate void OnAck(JsonData ret);
	public delegate void OnGet(WWW www);
	
	/// <summary>
	/// Counter appended to each Request as "&amp;v=". The value 0 means it has not been seeded yet.
	/// </summary>
	private int m_n32Opid = 0;
	private string m_strCookie = string.Empty;
	
	/// <summary>
	/// Shared by every request. Post works on a copy, while Post2 sends it as it is.
	/// </summary>
	public Hashtable	m_hashHeaders = new Hashtable();
	
	/// <summary>
	/// Reused for every Post reply and cleared at the end of Post.
	/// </summary>
	private Response m_pobjResponse = new Response();
	private Response2 m_pobjResponse2 = new Response2();
	
	private OnResponse m_pfunErrorHandler = null;		
	private OnResponse m_pfunFilter = null;		
	private OnResponse2 m_pfunErrorHandler2 = null;
	private static HttpClient _instance = null;
	
	public static HttpClient Instance
	{
		get
		{
			if (_instance == null) 
			{
				// An object already in the scene is preferred over creating a new one.
				_instance = (HttpClient)FindObjectOfType(typeof(HttpClient));
				
				if (_instance == null) 
				{
					GameObject container = new GameObject();
					_instance = container.AddComponent<HttpClient>();
				}
				
				_instance.gameObject.name = "HttpClient";
				// Keeps the client, its cookie and its counter alive across scene loads.
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		// The first HttpClient to become Instance survives, and any later duplicate removes its
		// own GameObject.
		if(Instance != this)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
	}
	
	public void SetErrorHandler(OnResponse handler)
	{
		// Handlers accumulate with +=, so registering one twice calls it twice. No method here
		// removes them.
		m_pfunErrorHandler += handler;
	}
	
	public void SetErrorHandler2(OnResponse2 handler)
	{
		m_pfunErrorHandler2 += handler;
	}
	
	public void SetFilter(OnResponse filter)
	{
		m_pfunFilter += filter;
	}
	
	/// <summary>
	/// Adds the cookie saved from the last filtered reply. Headers are shared by every request;
	/// requests to outside URLs are sent without the cookie.
	/// </summary>
	public void GenCookie()
	{
		if (!string.IsNullOrEmpty(m_strCookie))
		{
			m_hashHeaders["Cookie"] = m_strCookie;
		}
		
		m_hashHeaders["Content-Type"] = "application/x-www-form-urlencoded";
	}
	
	public bool Request(string operation, WWWForm data, OnResponse callback)
	{
		GenCookie();
		// GenOpID starts with "&", so the operation must already hold a query string. For example,
		// "login.php?do=PassportLogin" becomes host + "login.php?do=PassportLogin&v=1234" + Param.
		string url = GameClient.Instance.m_strHost + operation + GenOpID() + GameClient.Instance.Param;
		DebugLog.Log("Request-->" + url);
		StartCoroutine(Post(url, data, callback, true));
		
		return true;
	}
	
	public bool Request2(string operation, WWWForm data, OnResponse2 callback)
	{
		GenCookie();
		// Request2 goes to the pleasure ground URL without the counter or Param, and its replies
		// are never filtered.
		string url = GameClient.Instance.m_strPleasureGroundURL + operation;
		DebugLog.Log("Request2-->" + url);
		StartCoroutine(Post2(url, data, callback));
		
		return true;
	}
	
	public bool Request(string file, OnGet callback)
	{
		string url = GameClient.Instance.m_strHost + file;
		DebugLog.Log("Request no data-->" + url);
		StartCoroutine(Get(url, callback));
		
		return true;
	}
	
	public bool RequestUrl(string url, WWWForm data, OnResponse callback)
	{
		DebugLog.Log("RequestUrl-->" + url);
		GenCookie();
		// Unfiltered: the cookie is stripped, no new cookie is saved and the filter is skipped.
		StartCoroutine(Post(url, data, callback, false));
		
		return true;
	}
	
	public bool RequestUrlJson(string url, JsonData data, OnAck callback)
	{
		DebugLog.Log("RequestUrlJson-->" + url);
		StartCoroutine(PostUrlJson(url, data, callback));
		
		return true;
	}

	public bool RequestUrl(string url, OnGet callback)
	{
		DebugLog.Log("RequestUrl no data-->" + url);
		StartCoroutine(Get(url, callback));
		
		return true;
	}
	
	private IEnumerator Post(string url, WWWForm data, OnResponse callback, bool bFilter)
	{
		// Works on a copy so that removing the cookie does not change the headers that later
		// requests use.
		Hashtable headers = (Hashtable)m_hashHeaders.Clone();
		if (!bFilter)
			headers.Remove("Cookie");
		// An empty form is sent as no body at all.
		WWW www = new WWW(url, data != null && data.data.Length > 0 ? data.data : null, headers);
		
		yield return www;
		
		// With no callback the reply is dropped entirely, so error handlers and cookie capture are
		// skipped as well.
		if (callback == null)
			yield break;
		
		m_pobjResponse.m_strRequestURL = url;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugLog.Log("Operation \"" + url + "\" failed because " + www.error);
			
			m_pobjResponse.Init(www.error);
			
			if (m_pfunErrorHandler != null)
				m_pfunErrorHandler(m_pobjResponse);
			
			if (callback != null)
				callback(m_pobjResponse);
			
			yield break;
		}
		
		// The cookie is saved only from filtered replies, and before the body is parsed, so even a
		// failed reply can replace it.
		if (bFilter && www.responseHeaders.ContainsKey("SET-COOKIE"))
		{
			m_strCookie = www.responseHeaders["SET-COOKIE"];
		}
		
		JsonData obj = Process(www);
		
		if (obj != null)
		{
			// Both branches initialise and notify in the same way. Only replies without "retcode"
			// log their failure message.
			if (obj.Contains("retcode"))
			{
				m_pobjResponse.Init(obj);
				
				// The filter runs only for Request calls and always before the caller's callback.
				if (m_pfunFilter != null && bFilter)
					m_pfunFilter(m_pobjResponse);

				if(callback != null)
					callback(m_pobjResponse);
			}
			else
			{
				m_pobjResponse.Init(obj);
				
				if (!m_pobjResponse.Success)
					DebugLog.Log ("Operation \"" + url + "\" failed because " + m_pobjResponse.ErrorMessage);
				
				if (m_pfunFilter != null && bFilter)
					m_pfunFilter(m_pobjResponse);
				
				if (callback != null)
					callback(m_pobjResponse);
			}
			
		}
		else
		{
			// Process returns null for an empty or unfinished reply. This case is treated like a
			// network error with a null message.
			DebugLog.LogError("Error: HTTP Server return nothing");
			DebugLog.Log(url);

			m_pobjResponse.Init((string)null);

			if (m_pfunErrorHandler != null)
				m_pfunErrorHandler(m_pobjResponse);
			
			if (callback != null)
				callback(m_pobjResponse);
		}

		// Clears the shared Response after the callbacks, so a callback that kept the object later
		// sees NetError and a null Body. Nothing yields between Init and this line, so other
		// coroutines never see a half-set reply.
		m_pobjResponse.Init((string)null);
	}
	
	private IEnumerator Post2(string url, WWWForm data, OnResponse2 callback)
	{
		// Uses the shared headers directly, including any saved cookie.
		WWW www = new WWW(url, data != null && data.data.Length > 0 ? data.data : null, m_hashHeaders);
		
		yield return www;
		
		if (callback == null)
			yield break;
		
		m_pobjResponse2.m_strRequestURL = url;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugLog.Log ("Operation \"" + url + "\" failed because " + www.error);
			
			m_pobjResponse2.Init(www.error);
			
			if (m_pfunErrorHandler2 != null)
				m_pfunErrorHandler2(m_pobjResponse2);
			
			if (callback != null)
				callback(m_pobjResponse2);
			
			yield break;
		}
		
		JsonData obj = Process(www);
		
		if (obj != null)
		{
			m_pobjResponse2.Init(obj);
			
			if (m_pobjResponse2.Ret != 0)
				DebugLog.Log ("Operation \"" + url + "\" failed because " + m_pobjResponse2.Ret);
			
			// Unlike in Post, the second error handler runs for every parsed reply, successful or
			// not.
			if (m_pfunErrorHandler2 != null)
				m_pfunErrorHandler2(m_pobjResponse2);
			
			if (callback != null)
				callback(m_pobjResponse2);
		}
		else
		{
			DebugLog.LogError("Error: HTTP Server return nothing");
			DebugLog.Log(url);
			
			m_pobjResponse2.Init((string)null);
			
			if (m_pfunErrorHandler2 != null)
				m_pfunErrorHandler2(m_pobjResponse2);
			
			if (callback != null)
				callback(m_pobjResponse2);
		}
		
		m_pobjResponse2.Init((string)null);
	}
	
	private IEnumerator PostUrlJson(string url, JsonData data, OnAck callback)
	{
		byte[] buff = null ;
		if(data != null)
		{
			buff = System.Text.Encoding.UTF8.GetBytes(data.ToJson());
		}
		
		// JSON posts carry only their own Content-Type header and never the cookie.
		Hashtable headers = new Hashtable();
		headers["Content-Type"] = "application/json";
		WWW www = new WWW(url, buff, headers);
		
		yield return www;
		
		if (callback == null)
			yield break;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugLog.Log(www.error);
			
			// The failure goes to the Response error handler through the shared Response, while
			// the caller receives null.
			m_pobjResponse.Init(www.error);
			
			if (m_pfunErrorHandler != null)
				m_pfunErrorHandler(m_pobjResponse);
			
			if (callback != null)
				callback(null);
			
			yield break;
		}
		
		// The caller gets the raw parsed JSON, or null for an empty body, with no Response
		// wrapper.
		JsonData obj = Process(www);

		if (callback != null)
			callback(obj);
	}
	
	private IEnumerator Get(string url, OnGet callback)
	{
		WWW www = new WWW(url);		
		yield return www;

		// There is no error check here: the caller gets the WWW itself and must inspect its error.
		callback(www);
	}

	
	public JsonData Process(WWW www)
	{
		return Process(www, true);
	}
	
	public JsonData Process(WWW www, bool bUTF8)
	{
		DebugLog.Log("Process " + www.isDone + " " + www.bytes.Length + " " + www.url);
		
		// Returns null when the download has not finished.
		if(!www.isDone)
			return null;

		string encode = string.Empty;
		if (www.responseHeaders.TryGetValue("CONTENT-ENCODING", out encode))
		{			
			switch (encode)
			{
				case "gzip":
					
					// Gzip bodies are unpacked in 1024-byte chunks through the static buffer and
					// are always decoded as UTF-8, whatever bUTF8 says. Any other encoding falls
					// through to plain decoding.
					GZipInputStream zIn  = new GZipInputStream (new System.IO.MemoryStream(www.bytes));
					
					System.IO.MemoryStream ms = new System.IO.MemoryStream();
					
					int size;
					while((size = zIn.Read(m_szUnzipBuffer, 0, m_szUnzipBuffer.Length)) != 0)
					{
						ms.Write(m_szUnzipBuffer, 0, size); 
					}
					
					byte[] rs = ms.ToArray();
					zIn.Close();
					ms.Dispose();
					return JsonMapper.ToObject(new string(System.Text.Encoding.UTF8.GetChars(rs)));
					
				default :
					break;
			}			
		}
		
		if (www.bytes.Length == 0)
			return null;

		if(bUTF8)
			return JsonMapper.ToObject(System.Text.Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length));
		else
			return JsonMapper.ToObject(www.text);
	}
	
	private string GenOpID()
	{
		// Seeded once with Unity's integer Random.Range, which excludes 9999, so the first value
		// is 1000 to 9998. Each call then adds one, giving for example 1234, 1235, 1236.
		if (m_n32Opid == 0)
			m_n32Opid = UnityEngine.Random.Range(1000, 9999);
		
		return "&v=" + (m_n32Opid++);
	}
	/// <summary>
	/// Reused by every gzip decode in Process instead of allocating a new buffer each time.
	/// </summary>
	private static byte[] m_szUnzipBuffer = new byte[1024];
}
