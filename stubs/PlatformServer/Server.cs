// Platform API stand-in: the HTTP side. An HttpListener on 127.0.0.1 that reads JSON or form bodies, checks the
// Bearer token of api/ calls and hands each request to the endpoints in Api.cs; tests run it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace PlatformServer
{
    // An answer that ends a request early with a status and a JSON body.
    public class ApiError : Exception
    {
        public int Status;
        public object Body;

        public ApiError(int status, object body) : base("HTTP " + status)
        {
            Status = status;
            Body = body;
        }
    }

    // One request: its method, path segments, query, body fields (JSON or form) and the signed-in user.
    public class Call
    {
        public string Method, Base;
        public string[] Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public JsonElement Json;
        public string Authorization, Body;
        public User User;

        public string S(string key)
        {
            JsonElement v;
            if (Json.ValueKind == JsonValueKind.Object && Json.TryGetProperty(key, out v))
            {
                if (v.ValueKind == JsonValueKind.String)
                    return v.GetString();
                if (v.ValueKind == JsonValueKind.Null)
                    return "";
                return v.GetRawText();
            }
            string value;
            if (Form.TryGetValue(key, out value) || Query.TryGetValue(key, out value))
                return value;
            return "";
        }

        public bool Has(string key)
        {
            return !string.IsNullOrEmpty(S(key));
        }

        public int I(string key, int fallback)
        {
            long value;
            return long.TryParse(S(key).Trim(), out value) && value >= int.MinValue && value <= int.MaxValue ? (int)value : fallback;
        }

        // The "text" of each entry of a JSON list of objects, e.g. correct_answers: [{"text":"cat"}].
        public List<string> Texts(string key)
        {
            List<string> result = new List<string>();
            JsonElement v, t;
            if (Json.ValueKind == JsonValueKind.Object && Json.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement e in v.EnumerateArray())
                {
                    if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("text", out t) && !string.IsNullOrEmpty(t.GetString()))
                        result.Add(t.GetString());
                }
            }
            return result;
        }

        public bool Spanish
        {
            get { return S("lang").ToLowerInvariant().StartsWith("es"); }
        }

        public string Abs(string path)
        {
            return string.IsNullOrEmpty(path) ? "" : Base + path;
        }
    }

    public partial class Server
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly Store store;
        readonly object gate = new object();
        HttpListener listener;
        int port;

        // The seed data is seed.json beside the assembly.
        public Server(int port)
        {
            this.port = port;
            store = new Store(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.json"));
            TokenLifetimeSeconds = 36000;
        }

        public string Url { get { return "http://127.0.0.1:" + port; } }
        public string ClientId { get { return store.ClientId; } }
        public string ClientSecret { get { return store.ClientSecret; } }
        // Seconds an access token lives (expires_in); a test may shorten it to see the refresh grant run.
        public int TokenLifetimeSeconds { get; set; }
        public bool LogRequests { get; set; }
        // Every request answered, as "METHOD path?query status body", for tests to read what was sent.
        public readonly List<string> Requests = new List<string>();

        // Starts listening; a port of 0 takes a free one, which Url then gives.
        public void Start()
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Close();
            listener = null;
        }

        async Task Loop()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            int status = 200;
            object body = null;
            Media media = null;
            Call call = null;
            try
            {
                call = Parse(req);
                lock (gate)
                {
                    if (call.Path.Length == 2 && call.Path[0] == "media" && req.HttpMethod == "GET")
                    {
                        if (!store.MediaFiles.TryGetValue(call.Path[1], out media))
                            throw new ApiError(404, Obj("detail", "Not found."));
                    }
                    else
                    {
                        body = Dispatch(call, ref status);
                    }
                }
            }
            catch (ApiError e)
            {
                status = e.Status;
                body = e.Body;
            }
            catch (Exception e)
            {
                status = e is FormatException || e is JsonException ? 400 : 500;
                body = Obj("Error", e.Message, "detail", e.Message);
            }
            if (LogRequests)
                Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status);
            lock (Requests)
                Requests.Add(req.HttpMethod + " " + req.Url.PathAndQuery + " " + status + " " + (call == null ? "" : call.Body));
            try
            {
                HttpListenerResponse res = context.Response;
                res.StatusCode = status;
                byte[] bytes = media != null ? media.Data : Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, JsonOptions));
                res.ContentType = media != null ? media.Type : "application/json; charset=utf-8";
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
                res.Close();
            }
            catch (Exception)
            {
            }
        }

        static Call Parse(HttpListenerRequest req)
        {
            Call call = new Call();
            call.Method = req.HttpMethod;
            call.Base = req.Url.Scheme + "://" + req.Url.Authority;
            call.Authorization = req.Headers["Authorization"] ?? "";
            call.Path = req.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Values like "?lang=en/" or "?type_id=5/" carry a trailing slash: it is dropped.
            ReadPairs(req.Url.Query.TrimStart('?'), call.Query, true);
            string text;
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            call.Body = text;
            if (text.TrimStart().StartsWith("{"))
                call.Json = JsonDocument.Parse(text).RootElement.Clone();
            else
                ReadPairs(text, call.Form, false);
            return call;
        }

        static void ReadPairs(string text, Dictionary<string, string> into, bool trimSlash)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                into[key] = trimSlash ? value.TrimEnd('/') : value;
            }
        }

        // The user of a valid, unexpired Bearer token, or a 401 whose body the clients recognise.
        User Authenticate(Call call)
        {
            string auth = call.Authorization.Trim();
            if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                string access = auth.Substring(7).Trim();
                Token t = store.Tokens.Find(x => x.Access == access);
                if (t != null && t.Expires > DateTime.UtcNow)
                    return store.UserById(t.UserId);
            }
            throw Fail(401, "Authentication credentials were not provided.");
        }

        // A JSON object from key, value pairs, in order.
        public static Dictionary<string, object> Obj(params object[] pairs)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                d[(string)pairs[i]] = pairs[i + 1];
            return d;
        }

        static ApiError Fail(int status, string message)
        {
            return new ApiError(status, Obj("Error", message, "errorMsg", message, "detail", message));
        }
    }
}
