// Stand-in for the Unity engine (UnityEngine): WWW, a real GET for http, https and file URLs
// (HttpClient and the file system). A coroutine that yields it resumes when it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        string m_Text;
        Texture2D m_Texture;

        public WWW(string url)
        {
            m_Url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                var uri = new Uri(m_Url);
                if (uri.IsFile) m_Bytes = File.ReadAllBytes(uri.LocalPath);
                else if (uri.Scheme == "http" || uri.Scheme == "https")
                {
                    using HttpResponseMessage resp = await client.GetAsync(uri).ConfigureAwait(false);
                    m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                else m_Error = "Unsupported URL";
            }
            catch (Exception e)
            {
                m_Error = e is UriFormatException ? "Malformed URL" : (e.InnerException ?? e).Message;
                m_Bytes = new byte[0];
            }
            finally { m_Done = true; }
        }

        public bool isDone => m_Done;
        public override bool keepWaiting => !m_Done;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text
        {
            get
            {
                if (!m_Done) return "";
                if (m_Text == null)
                {
                    int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
                }
                return m_Text;
            }
        }
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D();
                    if (m_Done) m_Texture.LoadImage(m_Bytes);
                }
                return m_Texture;
            }
        }
        /// <summary>
        /// Empty here, so the fetch runs on; Unity's Dispose aborts a request still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
