/*
 * Runs the start screen. Awake sets up app preferences and language, and Start tries an automatic
 * login with the stored credentials. If OnAPILogin gets an error or no token, HackerJackAutoLogin
 * tries once more with the username and password lowercased. A reply with a token stores the
 * tokens, and GetUsersInfo then fetches the user's details, which CorrectLogin copies into shared
 * state. Three flags tie this to the Play button: _loggingIn while a request is pending,
 * _isLoggedin once tokens are stored, and _pressedPlay so that a finished login can open the game
 * list by itself.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SybeNex;
using SybeNex.Events;
using static SybeNex.Events.Language;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour {

    /// <summary>
    /// These settings are passed to Globals.InitializePrefs in Awake. Values set in the inspector
    /// replace these defaults.
    /// </summary>
    [SerializeField]
    string APP_TYPE = "game";
    [SerializeField]
    string APP_NAME = "spellingbee";
    [SerializeField]
    int APP_ID = 15;
    [SerializeField]
    int APP_TYPE_ID = 5;
    [SerializeField]
    string CLIENT_ID = "YOUR_CLIENT_ID";
    [SerializeField]
    string CLIENT_SECRET = "YOUR_CLIENT_SECRET";

    /// <summary>
    /// Set once a login reply carries an access token. From then on, Play goes straight to the game
    /// list.
    /// </summary>
    private bool _isLoggedin = false;
    /// <summary>
    /// While this is true, Play only shows the spinner and leaves the scene change to CorrectLogin.
    /// CorrectLogin, IncorrectLogin and a failed user-info request all clear it.
    /// </summary>
    private bool _loggingIn = false;
    /// <summary>
    /// Every Play press sets this. It lets CorrectLogin open the game list when Play was pressed
    /// while the login was still pending.
    /// </summary>
    private bool _pressedPlay = false;

    private void Awake()
    {
        // This runs in Awake, so it finishes before Start calls AutoLogin.
        Globals.InitializePrefs(
            APP_TYPE,
            APP_NAME,
            APP_ID,
            APP_TYPE_ID,
            CLIENT_ID,
            CLIENT_SECRET
        );

        // The NGUI language comes from prefs, defaulting to "English". The search language index
        // is reset to 0, and ValleRa is set to English whatever is stored.
        Localization.globalLanguage = PlayerPrefs.GetString("Language", "English");
        Localization.language = Localization.globalLanguage;
        InformationController.Search.Language = 0;

        GeniuSingleton<ValleRa>.Instance.UpdateLanguage(LanguageType.English);
    }

    void Start()
    {
        AutoLogin();
    }

    public void Play()
    {
        _pressedPlay = true;
        // _loggingIn is checked before _isLoggedin. A pending request wins, even after tokens
        // arrive, until CorrectLogin clears it.
        if (_loggingIn)
        {
            GameEvents.ShowSpinner(true);
        }
        else if (_isLoggedin)
        {
            // These are the same two information requests that CorrectLogin raises before it loads
            // the game list.
            InformationEvents.RequestClassesAndKids();
            InformationEvents.RequestChildren();
            SceneManager.LoadScene("03_Gamelist");
        }
        else
        {
            SceneManager.LoadScene("02_Login");
        }

    }

    private void AutoLogin()
    {
        // With no stored username, nothing is sent and _loggingIn stays false, so Play opens the
        // login scene.
        if (!string.IsNullOrEmpty(Globals.GetUsername()))
        {
            
            Dictionary<string, object> jsonParams = new Dictionary<string, object>();
		    jsonParams.Add(WebKeys.METHOD_NAME, WebValues.METHOD_LOGIN);
		    jsonParams.Add(WebKeys.USERNAME, Globals.GetUsername());
		    jsonParams.Add(WebKeys.PASSWORD, Globals.GetPassword());
            // Only the exact pair "guest" and "guest" marks a guest session. Any other credentials
            // clear the flag.
            if (Globals.GetUsername() == "guest" && Globals.GetPassword() == "guest")
                Midelio.Singleton<InformationController>.Instance.isGuest = true;
            else
                Midelio.Singleton<InformationController>.Instance.isGuest = false;

            bool waiting = GeniuSingleton<WebAPI>.Instance.Request(jsonParams, OnAPILogin);

		    // If the request did not start, _loggingIn stays false and Play falls back to the
		    // login scene.
		    if (!waiting)
		    {
                Debug.Log("We didn't make it! Auto login failed!");

                GameEvents.ShowSpinner(false);
		    }
            else
            {
                Debug.Log("We made it! Auto login  going in!");
                _loggingIn = true;
            }
        }
    }

    private void HackerJackAutoLogin()
    {
        // This sends the same login as AutoLogin, but with both values lowercased. For example, a
        // stored "ABC" and "Xy1" are sent as "abc" and "xy1". The reply goes to
        // OnHackerJackAPILogin, which does not try again.
        if (!string.IsNullOrEmpty(Globals.GetUsername()))
        {
         
            Dictionary<string, object> jsonParams = new Dictionary<string, object>();
            jsonParams.Add(WebKeys.METHOD_NAME, WebValues.METHOD_LOGIN);
            jsonParams.Add(WebKeys.USERNAME, Globals.GetUsername().ToLower());
            jsonParams.Add(WebKeys.PASSWORD, Globals.GetPassword().ToLower());
            // The guest check compares the stored values, not the lowercased ones sent above.
            if (Globals.GetUsername() == "guest" && Globals.GetPassword() == "guest")
                Midelio.Singleton<InformationController>.Instance.isGuest = true;
            else
                Midelio.Singleton<InformationController>.Instance.isGuest = false;

            bool waiting = GeniuSingleton<WebAPI>.Instance.Request(jsonParams, OnHackerJackAPILogin);

            if (!waiting)
            {
                Debug.Log("We didn't make it! Auto login failed!");

                GameEvents.ShowSpinner(false);
            }
            else
            {
                Debug.Log("We made it! Auto login  going in!");

            }
        }
    }

    private IEnumerator OnAPILogin(WWW response)
    {
        // Waits until the download finishes before the response is read.
        yield return response;

        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }
		
        // A transport or HTTP error does not end the login here. It hands over to the lowercased
        // attempt.
        if (!string.IsNullOrEmpty(response.error))
        {
            HackerJackAutoLogin();
            yield break;
        }

        OAuth jwtModel = new OAuth();
        // FromJsonOverwrite fills only the fields present in the JSON. A reply with no
        // access_token leaves it unset and leads to the lowercased attempt below.
        JsonUtility.FromJsonOverwrite(response.text, jwtModel);

        // The parsed model is stored on the web API before the token check, so it is stored even
        // when it has no token.
        GeniuSingleton<WebAPI>.Instance.OAuth = jwtModel;

		if(string.IsNullOrEmpty(jwtModel.access_token))
        {
			HackerJackAutoLogin();
        	yield break;
        }

        // Authentication is announced and both tokens are saved before GetUsersInfo sends its
        // request.
        SybeNex.Events.Net.SuccessfulAuthentication();

		//Should Stored via Singletons
		ValleRa.Instance.UpdateAccessToken(jwtModel.access_token);
		ValleRa.Instance.UpdateRefreshToken(jwtModel.refresh_token);

        if (response.error == "true")
        {
            GameEvents.ShowSpinner(false);
            Globals.DeleteUserCredentials();

            if (_pressedPlay)
            {
                _loggingIn = false;
                _isLoggedin = false;
                SceneManager.LoadScene("02_Login");
            }
            else
            {
                yield break;
            }
        }

		// The login state is set before user info is requested. _loggingIn stays set until
		// OnGetUserInfo ends, so opening the game list waits for it.
		_isLoggedin = true;

        //Get Information
        GetUsersInfo();
        GameEvents.ShowSpinner(false);
    }

    private IEnumerator OnHackerJackAPILogin(WWW response)
    {
        yield return response;
        // _loggingIn is cleared first, so each early exit below leaves Play free to open the login
        // scene.
        _loggingIn = false;

        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }
		
        // This is the last attempt, so an error only hides the spinner.
        if (!string.IsNullOrEmpty(response.error))
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }

        OAuth jwtModel = new OAuth();
        JsonUtility.FromJsonOverwrite(response.text, jwtModel);

        GeniuSingleton<WebAPI>.Instance.OAuth = jwtModel;

		// A reply with no access token ends the login here, with _loggingIn already false.
		if(string.IsNullOrEmpty(jwtModel.access_token))
        {
        	yield break;
        }

        SybeNex.Events.Net.SuccessfulAuthentication();

		//Should Stored via Singletons
		ValleRa.Instance.UpdateAccessToken(jwtModel.access_token);
		ValleRa.Instance.UpdateRefreshToken(jwtModel.refresh_token);

        if (response.error == "true")
        {
            GameEvents.ShowSpinner(false);
            Globals.DeleteUserCredentials();


            if (_pressedPlay)
            {
                _loggingIn = false;
                _isLoggedin = false;
                SceneManager.LoadScene("02_Login");
            }
            else
            {
                yield break;
            }
        }

		// _loggingIn is set again because the user info is still pending. CorrectLogin,
		// IncorrectLogin or a failed GetUsersInfo request clears it.
		_loggingIn = true;
		_isLoggedin = true;

        //Get Information
        GetUsersInfo();
        GameEvents.ShowSpinner(false);
    }

    private void GetUsersInfo()
    {
		Dictionary<string, object> jsonParams = new Dictionary<string, object>();
		jsonParams.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_USERINFO);

		// The reply goes to OnGetUserInfo, which can call this method again when the token has
		// expired.
		bool waiting = GeniuSingleton<WebAPI>.Instance.Request(jsonParams, OnGetUserInfo);

		// If the request did not start, the pending state ends and the stored user info is
		// deleted. _isLoggedin keeps the value set by the login callback.
		if (!waiting)
		{
			_loggingIn = false;
			GameEvents.ShowSpinner(false);
			ValleRa.Instance.DeleteUserInfo();
		}
		else
		{

		}
    }

    private IEnumerator OnGetUserInfo(WWW response)
    {
        yield return response;

        // A missing response is handled like wrong credentials: IncorrectLogin deletes the stored
        // credentials, so the next launch skips AutoLogin.
        if (response == null)
        {
            GameEvents.ShowSpinner(false);
			IncorrectLogin(Localization.Get("error_user_pass"));
			ValleRa.Instance.DeleteUserInfo();
            yield break;
        }

		//Check here if the access_token has expired and retry
		if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
		{
			// The new request keeps _loggingIn set, so Play keeps waiting until a later reply
			// reaches CorrectLogin or IncorrectLogin.
			Debug.Log("Signature expired, retrying search game");

			GetUsersInfo();

			yield break;
		}

        // An error reply takes the same path as a missing one.
        if (!string.IsNullOrEmpty(response.error))
        {
            GameEvents.ShowSpinner(false);
			IncorrectLogin(Localization.Get("error_user_pass"));
			ValleRa.Instance.DeleteUserInfo();
            yield break;
        }

		UserInfo responseData = new UserInfo();
		// The user details are parsed from the reply body the same way the tokens were, then
		// passed to CorrectLogin.
		JsonUtility.FromJsonOverwrite(response.text, responseData);
        CorrectLogin(responseData);
    }

    /// <summary>
    /// Copies the user's details into InformationController, Globals and ValleRa. The game
    /// list opens here only if Play was already pressed; otherwise a later Play opens it through
    /// _isLoggedin.
    /// </summary>
    private void CorrectLogin(UserInfo data)
    {
        Debug.Log("Correct login occured");
        _loggingIn = false;

        Midelio.Singleton<InformationController>.Instance.access = data.group;
        if (data.group == null)
            Debug.Log("Crap nullman");
        Midelio.Singleton<InformationController>.Instance.first_name = data.first_name;
        Midelio.Singleton<InformationController>.Instance.lastLogin = data.last_login;
        
        Globals.SetUserID(data.id);
        Globals.SetAvatarUrl(data.avatar);
        Globals.SetAccess(data.group);
        Midelio.Singleton<InformationController>.Instance.LoginData = data;
		
		//Singletons Store
		ValleRa.Instance.UpdateAvatarURL(data.avatar);
		ValleRa.Instance.UpdateUserGroup(data.group_id, data.group);
		ValleRa.Instance.SetUID(data.id);
		
		if(_pressedPlay)
		{
			InformationEvents.RequestClassesAndKids();
			InformationEvents.RequestChildren();
			SceneManager.LoadScene("03_Gamelist");
		}
    }

    private void IncorrectLogin(string errorMsg)
    {
		Debug.Log(errorMsg);
        // Clearing the saved credentials means the next launch skips AutoLogin. _isLoggedin is not
        // changed here.
        _loggingIn = false;
        Globals.DeleteUserCredentials();
    }

}
