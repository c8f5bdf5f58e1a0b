/*
 * Talks to a token-authenticated HTTP API. Awake picks one of three serialized Server entries,
 * overrides its client credentials, builds the Basic auth value and publishes the component as
 * Instance. Login or RefreshToken posts to o/token/ with that Basic header, stores the returned
 * LoginInfo and saves the refresh and access tokens in ObscuredPrefs. The other API calls build
 * their header from loginInfo's token type and access token, so they need a successful login or
 * refresh first. Every request goes through Request, which runs WaitForRequest as a coroutine on
 * this component, and Update refreshes the token once 80% of its lifetime has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using System.Xml.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using SybeNex.Models;

namespace QuaviRex
{
public class WebAPI : MonoBehaviour
{
    public delegate void RequestCallback<T>(T data);

    [System.NonSerialized]
    public ResourceInfo resourceInfo;

    private LoginInfo loginInfo;

    public ServerName serverName;
    private Server serverInfo;
    private string clientSecretID;

    /// <summary>
    /// Set in Awake from Globals.GetGameID() and used as a path segment for resource, score,
    /// hi-five and reflection URLs, e.g. 12 gives api/scores/12/.
    /// </summary>
    private uint resourceID;

    /// <summary>
    /// Time.time at which Update starts a refresh; zero means no token response has been received
    /// yet.
    /// </summary>
    private float nextRefreshTime;

    private static WebAPI _instance;
    public static WebAPI Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    Server live = new Server("https://www.api-host.example/", "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET");

    [SerializeField]
    Server ian = new Server("http://203.0.113.10:8001/", "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET");

    [SerializeField]
    Server george = new Server("http://203.0.113.11:8001/", "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET");

    private void Awake()
    {
        if (serverName == ServerName.Live)
        {
             serverInfo = live;
        }else if (serverName == ServerName.Ian)
        {
            serverInfo = ian;
        }else if (serverName == ServerName.George)
        {
            serverInfo = george;
        }

		// The serialized client ID and secret are replaced here, so the values in the inspector
		// fields do not reach requests.
		serverInfo.clientID = Globals.GetClientID();
		serverInfo.clientSecret = Globals.GetClientSecret();

		resourceID = Globals.GetGameID();

        // Seeds the stored tokens before any login, so RefreshToken can send a stored refresh
        // token without Login having run.
        ObscuredPrefs.SetString("REFRESH_TOKEN", SybeNex.Utility.PrisaLio<SybeNex.ValleRa>.Instance.GetRefreshToken());
		ObscuredPrefs.SetString("JWT", SybeNex.Utility.PrisaLio<SybeNex.ValleRa>.Instance.GetAccessToken());

		// The Basic credential is the base64 of "id:secret"; CreateAuthHeader prefixes it with
		// "Basic ".
		byte[] bytesToEncode = Encoding.UTF8.GetBytes(serverInfo.clientID + ":" + serverInfo.clientSecret);
		clientSecretID = Convert.ToBase64String(bytesToEncode);

		_instance = this;
    }
    public void GetUserInfo(Action<UserInfo> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting user info ... </color>");
        Request("api/users_info/", null, CreateRequestHeader(), (www) =>
        {
            var result = JsonUtility.FromJson<UserInfo>(www.text);
            successCallback(result);
        }, errorCallback);
    }
    public void Request(string endpoint, WWWForm body, Dictionary<string, string> header, RequestCallback<WWW> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        // A null body leaves data null, so the request carries no form data; the headers are sent
        // either way.
        byte[] data = body != null ? body.data : null;

        WWW www = new WWW(serverInfo.URL + endpoint, data, header);

        // Request returns at once; the callbacks fire later from the coroutine, which stops if
        // this GameObject is deactivated or destroyed.
        StartCoroutine(WaitForRequest(www, successCallback, errorCallback));
    }
    private IEnumerator WaitForRequest(WWW www, RequestCallback<WWW> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        yield return www;

        if (www.error == null)
        {
            Debug.Log("WWW Ok!");

            successCallback(www);
        }
        else
        {
            Debug.LogError("WWW Error: " + www.error);
            if (errorCallback != null)
            {
                errorCallback(www);
            }
        }
    }
    private Dictionary<string, string> CreateAuthHeader()
    {
        return CreateHeader("Basic " + clientSecretID);
    }
    private Dictionary<string, string> CreateRequestHeader()
    {
        // Reads loginInfo, so it needs a prior Login or RefreshToken; between the start of Login
        // and its response the token fields are still empty.
        return CreateHeader(loginInfo.token_type + " " + loginInfo.access_token);
    }
    private Dictionary<string, string> CreateHeader(string authorizationValue)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", authorizationValue);

        return headers;
    }

    /// <summary>
    /// Starts true, so Update does not refresh on its own until one Login or RefreshToken call
    /// succeeds. A failed refresh leaves it true, which stops further automatic refreshes.
    /// </summary>
    private bool attemptingToRefreshToken = true;
    /// <summary>
    /// Fraction of expires_in after which Update refreshes; for expires_in 3600 the next refresh is
    /// due 2880 seconds later.
    /// </summary>
    private float refreshFactor = 0.8f;

    public string gameName = "pop2learn";
    public int gameID = 6;
 
    public void Login(string username, string password, RequestCallback<WWW> successCallback, RequestCallback<WWW> errorCallback = null)
    {

        Debug.Log("<color=blue>Attempting to sign in with email: " + username + "</color>");

        // Replaced before the request, so the token fields are reset while the login is pending.
        loginInfo = new LoginInfo();

        WWWForm form = new WWWForm();
        form.AddField("grant_type", "password");
        form.AddField("username", username);
        form.AddField("password", password);

        Request("o/token/", form, CreateAuthHeader(), (www) =>
        {
            // Clearing the flag lets Update schedule refreshes from now on.
            attemptingToRefreshToken = false;

            loginInfo = JsonUtility.FromJson<LoginInfo>(www.text);

            // Time.time counts seconds since startup, so at 100 s with expires_in 600 the refresh
            // is due at 580 s.
            nextRefreshTime = Time.time + (loginInfo.expires_in * refreshFactor);

            ObscuredPrefs.SetString("REFRESH_TOKEN", loginInfo.refresh_token);
            ObscuredPrefs.SetString("JWT", loginInfo.access_token);

            successCallback(www);
        }, errorCallback);

    }

    public void RefreshToken(RequestCallback<WWW> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Refreshing token...</color>");

        WWWForm form = new WWWForm();
        form.AddField("grant_type", "refresh_token");
        form.AddField("refresh_token", ObscuredPrefs.GetString("REFRESH_TOKEN"));

        // Set before sending so Update does not start a second refresh while this one is pending;
        // it stays true if the refresh fails.
        attemptingToRefreshToken = true;

        Request("o/token/", form, CreateAuthHeader(), (www) =>
        {
            attemptingToRefreshToken = false;

            loginInfo = JsonUtility.FromJson<LoginInfo>(www.text);

            nextRefreshTime = Time.time + (loginInfo.expires_in * refreshFactor);

            ObscuredPrefs.SetString("REFRESH_TOKEN", loginInfo.refresh_token);
            ObscuredPrefs.SetString("JWT", loginInfo.access_token);

            successCallback(www);
        }, errorCallback);
    }

    public void GetGames(RequestCallback<GameList> getGamesCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting game list...</color>");

        Request("api/games/", null, CreateRequestHeader(), (www) =>
        {
            // JsonUtility cannot parse a top-level array, so the array response is wrapped as the
            // gameInfoList field, e.g. [..] becomes {"gameInfoList":[..]}.
            GameList gameList = JsonUtility.FromJson<GameList>("{\"gameInfoList\":" + www.text + "}");
            getGamesCallback(gameList);
        }, errorCallback);
    }

    public void GetResources(ResourceFilter filter, RequestCallback<ResourceList> getResourcesCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting resources...</color>");
        // Only the non-null filter fields become form entries.
        Request("api/games/", filter.GetForm(), CreateRequestHeader(), (www) =>
        {
            ResourceList resourceList = JsonUtility.FromJson<ResourceList>(www.text);
            getResourcesCallback(resourceList);
        }, errorCallback);
    }

    public void GetResourceDetails(RequestCallback<ResourceInfo> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting resource " + resourceID + " details...</color>");

        Request("api/resources_info/" + resourceID + "/", null, CreateRequestHeader(), (www) =>
        {
            ResourceInfo resourceInfo = JsonUtility.FromJson<ResourceInfo>(www.text);

            // Kept in the public resourceInfo field as well as passed on, so other code can read
            // the last details received.
            this.resourceInfo = resourceInfo;

            successCallback(resourceInfo);
        }, errorCallback);
    }

    public void GetScores(RequestCallback<ScoreResult> scoreResultCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting scores...</color>");

        Request("api/scores/" + resourceID + "/", null, CreateRequestHeader(), (www) =>
        {
            Debug.Log("Got scores");

            ScoreResult scoreResult = JsonUtility.FromJson<ScoreResult>(www.text);

            scoreResultCallback(scoreResult);

        }, errorCallback);
    }

    public void PostScore(int score, RequestCallback<ScoreResult> scoreResultCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Posting score...</color>");

        WWWForm form = new WWWForm();
        // Sent to the same URL that GetScores uses; the form body is what sets this request apart
        // from that one.
        form.AddField("score", score.ToString());

        Request("api/scores/" + resourceID + "/", form, CreateRequestHeader(), (www) =>
        {
            Debug.Log("Posted score");

            ScoreResult scoreResult = JsonUtility.FromJson<ScoreResult>(www.text);

            scoreResultCallback(scoreResult);

        }, errorCallback);
    }

    public void PostHiFive(RequestCallback<WWW> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting game list...</color>");

        WWWForm form = new WWWForm();
        form.AddField("hi5", "toggle");

        Request("api/hifive/" + resourceID + "/", form, CreateRequestHeader(), (www) =>
        {
            successCallback(www);

        }, errorCallback);
    }

    public void PostReflection(string content, RequestCallback<WWW> successCallback, RequestCallback<WWW> errorCallback = null)
    {
        Debug.Log("<color=blue>Getting game list...</color>");

        WWWForm form = new WWWForm();
        form.AddField("reflection", content);

        Request("api/reflections/" + resourceID + "/", form, CreateRequestHeader(), (www) =>
        {
            successCallback(www);

        }, errorCallback);
    }

    public void ForgotPassword()
    {
    }
    public void ForgotUsername()
    {
    }

    private void Update()
    {
        // Runs every frame but fires only when no refresh is pending, a token has been received
        // and the scheduled time has passed; RefreshToken sets the flag at once, so the next frame
        // does not start another.
        if (attemptingToRefreshToken == false && nextRefreshTime != 0 && Time.time > nextRefreshTime)
        {
            RefreshToken((www) =>
            {
                Debug.Log("Token refreshed");
            },
            (www) =>
            {
                Debug.Log(www.text);
            });
        }
    }
}

}
