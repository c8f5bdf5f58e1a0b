// The host's part in tests: a fresh app start (engine reset, an empty data folder, a new platform API
// stand-in on a free port), the 01_Start scene's objects, and small calls to the stand-in server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test wraps one Host in using; the constructor starts a fresh server and app state, and
/// Dispose resets the engine and stops the server.
/// </summary>
public class Host : IDisposable
{
    public readonly PlatformServer.Server Server;
    /// <summary>
    /// One HttpClient is shared by every Host, and its calls block on .Result.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    public Host()
    {
        Server = new PlatformServer.Server(0);
        Server.Start();
        // The server's URL and a fresh data folder are put in environment variables before any
        // scene is built.
        Environment.SetEnvironmentVariable("STANDIN_SERVER_URL", Server.Url);
        // A new GUID-named folder each time, so data stored by an earlier test isn't read.
        string data = Path.Combine(Path.GetTempPath(), "games-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
        StandIn.SceneBuilders.Clear();
        StandIn.Reset();
        // A new process: the statics the app keeps between scenes start over.
        SetStatic(typeof(Globals), "bSetupComplete", false);
        InformationController.Search = new InformationController.SearchInformation();
        SetStatic(typeof(QuaviRex.Cache), "instance", null);
    }

    public void Dispose()
    {
        StandIn.Reset();
        Server.Stop();
    }

    public static void SetStatic(Type type, string name, object value)
    {
        // Finds public or non-public statics; if the field doesn't exist, GetField gives null and
        // SetValue throws.
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    public static void Set(object target, string name, object value)
    {
        FieldInfo field = null;
        // The loop walks up the base types, so private fields declared on a base class are found
        // too; the lookup stops at the first type that has the name.
        for (Type t = target.GetType(); field == null && t != null; t = t.BaseType)
            field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        // If no type in the chain has the field, field is still null and this throws.
        field.SetValue(target, value);
    }

    public static T Get<T>(object target, string name)
    {
        FieldInfo field = null;
        for (Type t = target.GetType(); field == null && t != null; t = t.BaseType)
            field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        // The cast throws if the field's value isn't a T.
        return (T)field.GetValue(target);
    }

    // A component on a new object, its fields set as an inspector would, then activated.
    public static T Make<T>(string name, Transform parent = null, params object[] fields) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent;
        // The object is inactive while the component is added, so Unity holds back Awake and
        // OnEnable until SetActive(true), after the fields are set.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        // The fields are read as name/value pairs; an odd trailing name is ignored.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            Set(component, (string)fields[i], fields[i + 1]);
        go.SetActive(true);
        return component;
    }

    public static GameObject Child(Transform parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        // Unlike Make, a child can be left inactive; it has no components.
        go.SetActive(active);
        return go;
    }

    // 01_Start as the scene holds it: the spinner and the splash with the server's client id and secret.
    public GameObject Spinner;
    public SplashController BuildStart()
    {
        GameObject spinner = new GameObject("Spinner");
        Spinner = Child(spinner.transform, "Container", false);
        // The spinner's Container starts inactive, and the Spinner field keeps it so tests can see
        // whether it was shown.
        spinner.AddComponent<Midelio.SpinnerController>().Container = Spinner;
        // The splash gets the server's client id and secret, the same ones Token uses for its
        // Basic header.
        return Make<SplashController>("SplashController", null, "CLIENT_ID", Server.ClientId, "CLIENT_SECRET", Server.ClientSecret);
    }

    public static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// Returns false when the condition hasn't held after the given number of frames.
    /// </summary>
    public static bool RunUntil(Func<bool> condition, int frames = 400)
    {
        return StandIn.RunUntil(condition, frames);
    }

    // Calls to the stand-in server, for what a test finds there before or after a job.
    public JToken Call(string method, string path, string token = null, string form = null, string json = null)
    {
        // token, form and json are all optional; when both form and json are given, json replaces
        // the form body.
        HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Server.Url + path);
        if (token != null)
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
        if (form != null)
            request.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
        if (json != null)
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        string text = http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        // An empty answer gives null instead of a parse error.
        return text.Length == 0 ? null : JToken.Parse(text);
    }

    public void Register(string username, string password, int groupId)
    {
        // The form values aren't URL-encoded, so names with & or = would break the form.
        Call("POST", "/api/users_register/", null, "username=" + username + "&password=" + password + "&email=" + username
            + "@example.com&firstname=" + username + "&lastname=Tester&group_id=" + groupId);
    }

    public string Token(string username, string password)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Server.Url + "/o/token/");
        // A password grant, authenticated with the client id and secret as HTTP Basic credentials.
        request.Headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Server.ClientId + ":" + Server.ClientSecret)));
        request.Content = new StringContent("grant_type=password&username=" + username + "&password=" + password, Encoding.UTF8, "application/x-www-form-urlencoded");
        return (string)JObject.Parse(http.SendAsync(request).Result.Content.ReadAsStringAsync().Result)["access_token"];
    }

    public List<string> Sent(string pathPart)
    {
        // The request log is filtered under a lock on the list and copied, so requests recorded
        // later don't change the returned list.
        lock (Server.Requests)
            return Server.Requests.Where(r => r.Contains(pathPart)).ToList();
    }
}
