// Stand-in for UnityEngine.WWW and WWWForm: real HTTP requests through HttpClient on a background task.
// STANDIN_SERVER_URL (e.g. http://127.0.0.1:8780), when set, replaces the scheme and host of every http(s) URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };
        static readonly List<Task> pending = new List<Task>();

        readonly Task task;
        volatile bool done;
        byte[] body = new byte[0];
        string errorText;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string target = StandInRedirect(url);
            task = Task.Run(() => Run(target, postData, headers));
            lock (pending)
            {
                pending.Add(task);
            }
        }

        WWW()
        {
            done = true;
            bundle = new AssetBundle();
        }

        /// <summary>
        /// The url and hash are ignored and nothing is fetched; it gives a finished WWW with an
        /// empty AssetBundle, while Unity downloads the bundle or loads it from its cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW();
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? errorText : null; } }
        byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
        public Texture2D texture { get { return Texture2D.StandInFromBytes(bytes); } }
        public AssetBundle assetBundle { get { return bundle ?? (bundle = new AssetBundle()); } }

        public AudioClip GetAudioClip()
        {
            return AudioClip.StandInFromWav(bytes);
        }

        /// <summary>
        /// Both flags are ignored here, while Unity uses them to choose a 3D or streamed clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return GetAudioClip();
        }

        /// <summary>
        /// Dispose does nothing here, while Unity's aborts an unfinished request and frees its
        /// data.
        /// </summary>
        public void Dispose()
        {
        }

        async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    body = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            contentType = h.Value;
                        else if (!string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        errorText = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
                }
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        static string StandInRedirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("STANDIN_SERVER_URL");
            if (string.IsNullOrEmpty(server) || url == null)
                return url;
            int schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            string scheme = schemeEnd > 0 ? url.Substring(0, schemeEnd).ToLowerInvariant() : "";
            if (scheme != "http" && scheme != "https")
                return url;
            int rest = url.IndexOfAny(new[] { '/', '?', '#' }, schemeEnd + 3);
            Uri baseUri = new Uri(server);
            return baseUri.Scheme + "://" + baseUri.Authority + (rest < 0 ? "/" : url.Substring(rest));
        }

        internal static void StandInWaitPending()
        {
            Task[] tasks;
            lock (pending)
            {
                tasks = pending.ToArray();
                pending.Clear();
            }
            foreach (Task t in tasks)
                t.Wait(TimeSpan.FromSeconds(15));
        }
    }

    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0)
                fields.Append('&');
            fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
    }
}
