/*
 * Stand-in for Unity's old WWW class, written for this project's scripts (not Unity's code): a
 * real HTTP GET on a background task (System.Net.Http); isDone, error, text and bytes change only
 * on the main thread, on a frame after the answer arrived. While the answer is pending, the first
 * poll of a frame waits for it up to one frame's length (Host.FrameStep) of real time, as a frame
 * of the player would last. Dispose cancels a request still running.
 *
 * Setting (environment variable): GAME_SERVER_HOST_MAP, e.g.
 * "api.gamestudio.example=127.0.0.1:18089,api.cn.gamestudio.example=127.0.0.1:18089": a request to
 * a mapped host goes to the mapped host:port instead; other requests go out as written.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly Task<(byte[] bytes, string error)> m_Task;
        private int m_ArrivedFrame = -1;
        private int m_PolledFrame = -1;
        private bool m_Done;

        public WWW(string url)
        {
            var target = MapHost(new Uri(url));
            m_Task = Task.Run(() => Get(target, m_Cancel.Token));
        }

        static Uri MapHost(Uri uri)
        {
            var map = Environment.GetEnvironmentVariable("GAME_SERVER_HOST_MAP") ?? "";
            foreach (var entry in map.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var pair = entry.Split('=');
                if (pair.Length == 2 && string.Equals(pair[0], uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return new Uri(uri.Scheme + "://" + pair[1] + uri.PathAndQuery);
                }
            }
            return uri;
        }

        static async Task<(byte[], string)> Get(Uri target, CancellationToken token)
        {
            try
            {
                using (var response = await s_Client.GetAsync(target, token))
                {
                    var body = await response.Content.ReadAsByteArrayAsync(token);
                    return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                return (new byte[0], (e.InnerException ?? e).Message);
            }
        }

        /// <summary>Polled on the main thread: the answer shows on the frame after the one that first saw it.</summary>
        public bool isDone
        {
            get
            {
                if (m_Done) return true;
                if (m_PolledFrame != Time.frameCount)
                {
                    m_PolledFrame = Time.frameCount;
                    m_Task.Wait(TimeSpan.FromSeconds(Host.FrameStep));
                }
                if (m_ArrivedFrame < 0 && m_Task.IsCompleted) m_ArrivedFrame = Time.frameCount;
                m_Done = m_ArrivedFrame >= 0 && Time.frameCount > m_ArrivedFrame;
                return m_Done;
            }
        }

        public string error { get { return isDone ? m_Task.Result.error : null; } }

        public byte[] bytes { get { return isDone ? m_Task.Result.bytes : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { m_Cancel.Cancel(); }
    }
}
