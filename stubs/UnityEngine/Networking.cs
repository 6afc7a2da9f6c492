/*
 * Stands in for the Unity engine: web access (WWW) over real HTTP with HttpClient, and
 * UnityWebRequest's URL escaping. Requests run in the background and scripts poll them (isDone)
 * from coroutines. Host names are resolved through Host.RedirectHost, which points them at this
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebResponse
    {
        internal long m_code;
        internal byte[] m_data = new byte[0];
        internal string m_error;
    }

    internal static class WebRequests
    {
        static readonly HttpClient s_client = new HttpClient();
        internal static readonly List<(string prefix, string baseUrl)> s_redirects = new List<(string, string)>();
        static readonly List<Task> s_inFlight = new List<Task>();

        // "cdn.example/a.png" or "http://cdn.example/a.png" with the prefix "cdn.example" goes to
        // the prefix's base URL; another URL without a scheme is taken as http.
        internal static string Resolve(string url)
        {
            int schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            string rest = schemeEnd >= 0 ? url.Substring(schemeEnd + 3) : url;
            foreach ((string prefix, string baseUrl) in s_redirects.OrderByDescending(r => r.prefix.Length))
            {
                if (rest.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return baseUrl.TrimEnd('/') + "/" + rest.Substring(prefix.Length).TrimStart('/');
                }
            }
            return schemeEnd >= 0 ? url : "http://" + url;
        }

        internal static Task<WebResponse> Send(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            Task<WebResponse> task = SendAsync(method, Resolve(url), body, headers);
            lock (s_inFlight)
            {
                s_inFlight.Add(task);
            }
            return task;
        }

        static async Task<WebResponse> SendAsync(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            WebResponse response = new WebResponse();
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    string contentType = null;
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            {
                                contentType = header.Value;
                            }
                            else
                            {
                                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage answer = await s_client.SendAsync(request).ConfigureAwait(false))
                    {
                        response.m_code = (long)answer.StatusCode;
                        response.m_data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!answer.IsSuccessStatusCode)
                        {
                            response.m_error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                response.m_error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            return response;
        }

        // While a request is on its way, a frame lasts at least its time for real, so that game
        // time waited on an answer matches the time the answer takes.
        internal static void Pace(float deltaTime)
        {
            Task[] tasks;
            lock (s_inFlight)
            {
                s_inFlight.RemoveAll(t => t.IsCompleted);
                tasks = s_inFlight.ToArray();
            }
            if (tasks.Length > 0)
            {
                Task.WaitAny(tasks, TimeSpan.FromSeconds(deltaTime));
            }
        }
    }

    public class UnityWebRequest
    {
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<Networking.WebResponse> m_task;
        // As in Unity, an answer is handed over between frames: never in the frame that asked.
        readonly int m_frame = Time.frameCount;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_task = Networking.WebRequests.Send(postData == null ? "GET" : "POST", url, postData, headers);
        }

        public string url { get; }
        public bool isDone { get { return m_task.IsCompleted && Time.frameCount != m_frame; } }
        public override bool keepWaiting { get { return !isDone; } }

        Networking.WebResponse Response { get { return isDone ? m_task.Result : new Networking.WebResponse(); } }

        public string error { get { return Response.m_error; } }
        public byte[] bytes { get { return Response.m_data; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(Response.m_data); } }

        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        /// <summary>
        /// This empty body lets the request run on to its end. In Unity, disposing a WWW aborts the
        /// request and frees it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
