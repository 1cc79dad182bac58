// Stand-in for the game's servers: the passport (JSON), SPP, the master passport, the pay center and
// the game server, in one program on 127.0.0.1 with its state in memory. Answers are worked out from
// what is sent and from the game's own data tables; payments always end unpaid, and only a test's
// own call (MarkPaid) can change that.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

public partial class StandInServer
{
    private HttpListener m_listener;
    private readonly object m_lock = new object();
    private static readonly string s_strSecret = Guid.NewGuid().ToString("N");

    public string Url { get; private set; }
    /// <summary>The client patch version the game server announces.</summary>
    public int PatchVersion = 1;
    /// <summary>Each request's path and query, and the Cookie header it carried, in order.</summary>
    public readonly List<string> Requests = new List<string>();

    public static int Main(string[] args)
    {
        int port = 18080;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port")
                port = int.Parse(args[i + 1]);
        StandInServer server = new StandInServer();
        server.Start(port);
        Console.WriteLine("Stand-in servers listening on " + server.Url + " (passport " + server.Url + "pp/, master " + server.Url + "master/, game " + server.Url + "gs/)");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public void Start(int port)
    {
        Url = "http://127.0.0.1:" + port + "/";
        m_listener = new HttpListener();
        m_listener.Prefixes.Add(Url);
        m_listener.Start();
        Thread thread = new Thread(Listen) { IsBackground = true };
        thread.Start();
    }

    public void Stop()
    {
        m_listener.Close();
    }

    private void Listen()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Serve(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    private class Call
    {
        public string Path;
        public string Op;
        public Dictionary<string, string> P = new Dictionary<string, string>();
        public string Body;
        public string Cookie;
        public string SetCookie;

        public string this[string key]
        {
            get { string v; return P.TryGetValue(key, out v) ? v : string.Empty; }
        }
    }

    private void Serve(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        Call call = new Call();
        call.Path = request.Url.AbsolutePath;
        call.Body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        ParseQuery(request.Url.Query.TrimStart('?'), call.P);
        if (request.ContentType != null && request.ContentType.Contains("x-www-form-urlencoded"))
            ParseQuery(call.Body, call.P);
        call.Op = call["do"];
        string cookie = request.Headers["Cookie"];
        if (cookie != null)
            foreach (string part in cookie.Split(';'))
                if (part.Trim().StartsWith("SESSION="))
                    call.Cookie = part.Trim().Substring("SESSION=".Length);
        string reply = null;
        string type = "application/json";
        lock (m_lock)
        {
            Requests.Add(request.Url.PathAndQuery + " " + cookie);
            if (call.Path.StartsWith("/pp/spp.php"))
                reply = Spp(call).ToJson();
            else if (call.Path.StartsWith("/pp/"))
                reply = Passport(JsonMapper.ToObject(call.Body)).ToJson();
            else if (call.Path.StartsWith("/master/mpassport.php"))
                reply = Master(call).ToJson();
            if (call.Path.StartsWith("/pp/") || call.Path.StartsWith("/master/"))
                call.SetCookie = "pp-" + Guid.NewGuid().ToString("N");
            else if (call.Path.StartsWith("/gs/"))
                reply = Game(call).ToJson();
            else if (call.Path.StartsWith("/pay/") && request.HttpMethod == "POST")
                reply = Passport(JsonMapper.ToObject(call.Body)).ToJson();
            else if (call.Path.StartsWith("/pay/"))
            {
                reply = "<html><body>Pay center: no payment can be made here; orders stay unpaid.</body></html>";
                type = "text/html";
            }
            else
            {
                context.Response.StatusCode = 404;
                reply = "{}";
            }
        }
        byte[] bytes = Encoding.UTF8.GetBytes(reply);
        string accept = request.Headers["Accept-Encoding"];
        if (accept != null && accept.Contains("gzip"))
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                gz.Write(bytes, 0, bytes.Length);
            bytes = ms.ToArray();
            context.Response.AddHeader("Content-Encoding", "gzip");
        }
        // The passport services keep a session of their own, as the game server does.
        if (call.SetCookie != null)
            context.Response.AddHeader("Set-Cookie", "SESSION=" + call.SetCookie + "; path=" + call.Path.Substring(0, call.Path.IndexOf('/', 1) + 1));
        context.Response.ContentType = type;
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static void ParseQuery(string query, Dictionary<string, string> into)
    {
        foreach (string pair in query.Split('&'))
        {
            if (pair.Length == 0)
                continue;
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            into[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    // ---------------- JSON helpers ----------------

    private static JsonData J(params object[] pairs)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        for (int i = 0; i + 1 < pairs.Length; i += 2)
            data[(string)pairs[i]] = ToJson(pairs[i + 1]);
        return data;
    }

    private static JsonData ToJson(object value)
    {
        if (value == null || value is JsonData)
            return (JsonData)value;
        if (value is int) return new JsonData((int)value);
        if (value is long) return new JsonData((long)value);
        if (value is bool) return new JsonData((bool)value);
        if (value is double) return new JsonData((double)value);
        if (value is System.Collections.IEnumerable && !(value is string))
        {
            JsonData array = new JsonData();
            array.SetJsonType(JsonType.Array);
            foreach (object item in (System.Collections.IEnumerable)value)
                array.Add(ToJson(item));
            return array;
        }
        return new JsonData(value.ToString());
    }

    private static string Sign(params string[] parts)
    {
        using (SHA1 sha = SHA1.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts) + "|" + s_strSecret));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }

    private static string Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
    }
}
