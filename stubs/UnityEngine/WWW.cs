// Stand-in for Unity's WWW and WWWForm: real HTTP through System.Net.Http, GET without a body and POST
// with one, response header names upper-cased as Unity gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static System.Net.Http.HttpClient s_client = new System.Net.Http.HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.None }) { Timeout = TimeSpan.FromSeconds(20) };
        private volatile bool m_bDone;
        private Dictionary<string, string> m_dictHeaders = new Dictionary<string, string>();
        private byte[] m_szBytes = new byte[0];
        private string m_strError;
        private Texture2D m_pobjTexture;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            request.Headers.TryAddWithoutValidation("Accept-Encoding", "gzip");
            if (postData != null)
                request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (DictionaryEntry h in headers)
                {
                    string key = h.Key.ToString(), value = h.Value.ToString();
                    if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(key, value);
                    }
                    else
                        request.Headers.TryAddWithoutValidation(key, value);
                }
            Interlocked.Increment(ref Engine.s_n32Requests);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await s_client.SendAsync(request);
                    foreach (var h in response.Headers)
                        m_dictHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers)
                        m_dictHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_szBytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        m_strError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    m_strError = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                finally
                {
                    m_bDone = true;
                    Interlocked.Decrement(ref Engine.s_n32Requests);
                }
            });
        }

        public bool isDone { get { return m_bDone; } }
        public string error { get { return m_bDone ? m_strError : null; } }
        public byte[] bytes { get { return m_bDone ? m_szBytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return m_bDone ? m_dictHeaders : new Dictionary<string, string>(); } }

        public Texture2D texture
        {
            get
            {
                // No image is decoded here, unlike Unity, which builds the texture from the
                // downloaded bytes; this stub gives an empty 0 by 0 texture named after the url.
                if (m_pobjTexture == null)
                    m_pobjTexture = new Texture2D(0, 0) { name = url };
                return m_pobjTexture;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    public class WWWForm
    {
        private StringBuilder m_sb = new StringBuilder();
        public Hashtable headers = new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string fieldName, string value)
        {
            if (m_sb.Length > 0)
                m_sb.Append('&');
            m_sb.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(m_sb.ToString()); } }
    }
}
