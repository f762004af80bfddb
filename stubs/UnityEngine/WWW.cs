// Stands in for UnityEngine.WWW: a real HTTP GET on a background task (through the proxy HTTP_PROXY names, when set); a coroutine yielding it waits until isDone.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Task m_task;
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url)
        {
            m_task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage r = await s_client.GetAsync(url))
                    {
                        m_bytes = await r.Content.ReadAsByteArrayAsync();
                        if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_error = e.GetBaseException().Message; }
                finally { m_done = true; }
            });
        }

        public bool isDone { get { return m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public string text { get { return m_done ? System.Text.Encoding.UTF8.GetString(m_bytes) : ""; } }

        /// <summary>
        /// Nothing is cancelled here and the request runs on, unlike Unity, whose Dispose aborts a
        /// download still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
