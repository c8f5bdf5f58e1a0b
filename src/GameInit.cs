/*
 * Preloads the game before play. Awake locks the screen to landscape. Start then either enables
 * the game object at once (bypass) or signs in by password or token refresh, fetches the resource
 * details and downloads every image and sound they list. Each step starts the next from its
 * success callback, so a failure stops the chain at an error popup and leaves objectToEnableOnEnd
 * inactive.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using QuaviRex;
using DG.Tweening;
using DoozyUI;

public class GameInit : MonoBehaviour
{
	/// <summary>
	/// bypass skips every server call; autologin picks password login over token refresh.
	/// </summary>
	public bool bypass;
	public bool autologin;
	public GameObject objectToEnableOnEnd;

	public UIController uiController;

	public UIElement tutorialPanel;

	/// <summary>
	/// Read only by Login, so these matter only when autologin is set.
	/// </summary>
	public string username = string.Empty;
	public string password = string.Empty;

	/// <summary>
	/// These flags gate only sound downloads; images are fetched whenever their URL is non-empty.
	/// </summary>
	public bool resourceHasSound = true;
	public bool questionsHaveSound = true;
	public bool answersHaveSound = true;

	void Awake()
	{
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}

	void Start()
	{
		tutorialPanel.Show(false);

		if (bypass)
		{
			objectToEnableOnEnd.SetActive(true);
		}
		else
		{
			// Stays inactive until LoadAssets reaches its end, and for good if any earlier step
			// fails.
			objectToEnableOnEnd.SetActive(false);

			if ( autologin )
			{
				Login();
			}
			else
			{
				Refresh();
			}
		}
	}

	/// <summary>
	/// Refreshs the access token if refresh token is available
	/// </summary>
	void Refresh()
	{
		// Shares Login's callbacks, so a refresh and a password login continue the same way on
		// success and on failure.
		WebAPI.Instance.RefreshToken(Login_OnComplete, Login_OnError);
	}

	/// <summary>
	/// Authenticates user
	/// </summary>
	void Login()
	{

		PopupHandler.Instance.StartLoading("Connecting to server...");

		WebAPI.Instance.Login(username, password, Login_OnComplete, Login_OnError);

	}

	/// <summary>
	/// OnComplete callback for Login()
	/// </summary>
	/// <param name="www"></param>
	void Login_OnComplete(WWW www)
	{
		// After a token refresh the field may still hold its empty default; the account signed in
		// at the start is saved then.
		PlayerPrefs.SetString("Username", string.IsNullOrEmpty(username) ? Globals.GetUsername() : username);

		PopupHandler.Instance.StopLoading();
		GetResourceDetails();

		GuestUserUIHandler.instance.CheckGuestCredentials();
	}

	/// <summary>
	/// OnError callback for Login()
	/// </summary>
	/// <param name="www"></param>
	void Login_OnError(WWW www)
	{
		Debug.LogError("WWW Error: " + www.error);
		Debug.LogError(www.text);
		PopupHandler.Instance.StopLoading();

		// Every failure, a failed refresh included, removes the stored refresh token from obscured
		// prefs.
		ObscuredPrefs.DeleteKey("REFRESH_TOKEN");

		string errorMessage = "Login error: Invalid username and / or password.";

		PopupHandler.Instance.DisplayError(ErrorType.Authentication, errorMessage);
	}

	/// <summary>
	/// Gets resource details from server
	/// </summary>
	void GetResourceDetails()
	{
		Debug.Log("<color=green>Requesting resource details</color>");

		PopupHandler.Instance.StartLoading("Loading game data...");
		WebAPI.Instance.GetResourceDetails(GetResourceDetails_OnComplete, GetResourceDetails_OnError);
	}

	/// <summary>
	/// OnComplete callback for GetResourceDetails()
	/// </summary>
	/// <param name="resourceInfo"></param>
	void GetResourceDetails_OnComplete(ResourceInfo resourceInfo)
	{
		Debug.Log(resourceInfo.ToString());

		PopupHandler.Instance.StopLoading();

		// Checks the list held by the WebAPI singleton, not the callback argument; an empty list
		// ends the flow with a localized error and loads no assets.
		if (WebAPI.Instance.resourceInfo.questions.Count == 0)
		{
			PopupHandler.Instance.DisplayError(ErrorType.Resource, Localization.Get("noquestions"));
		}
		else
		{
			StartCoroutine(LoadAssets(WebAPI.Instance.resourceInfo));
		}
	}

	/// <summary>
	/// OnError callback for GetResourceDetails()
	/// </summary>
	/// <param name="www"></param>
	void GetResourceDetails_OnError(WWW www)
	{
		Debug.LogError("WWW Error: " + www.error);
		Debug.LogError(www.text);
		PopupHandler.Instance.StopLoading();

		string errorMessage = "Error: Could not retrieve game data.";

		PopupHandler.Instance.DisplayError(ErrorType.Resource, errorMessage);
	}

	/// <summary>
	/// Downloads run one at a time, since each yield waits for its coroutine to end: first the
	/// resource image and sound, then for each question its image, its sound and every answer's
	/// icon and sound. Null callbacks are passed, so this method keeps none of the results.
	/// </summary>
	IEnumerator LoadAssets ( ResourceInfo resource ) {
		PopupHandler.Instance.StartLoading( Localization.Get("loading_assets"));

		if ( !string.IsNullOrEmpty( resource.resource_image ) ) {
			yield return StartCoroutine(WebUtils.LoadSpriteFromURL(resource.resource_image, null));
		}

		if ( resourceHasSound && !string.IsNullOrEmpty( resource.sound ) ) {
			yield return StartCoroutine(WebUtils.LoadSoundClipFromURL(resource.sound, null));
		}

		foreach ( Questions question in resource.questions ) {
			if ( !string.IsNullOrEmpty( question.question_image ) ) {
				yield return StartCoroutine(WebUtils.LoadSpriteFromURL(question.question_image, null));
			}

			if ( questionsHaveSound && !string.IsNullOrEmpty( question.question_sound ) ) {
				yield return StartCoroutine(WebUtils.LoadSoundClipFromURL(question.question_sound, null));
			}

			foreach ( Answers answer in question.answer ) {
				if ( !string.IsNullOrEmpty( answer.icon ) ) {
					yield return StartCoroutine(WebUtils.LoadSpriteFromURL(answer.icon, null));
				}

				if ( answersHaveSound && !string.IsNullOrEmpty( answer.sound ) ) {
					yield return StartCoroutine(WebUtils.LoadSoundClipFromURL(answer.sound, null));
				}
			}
		}

		PopupHandler.Instance.StopLoading();

		// Reached only after the last download, so the game and UI start once all assets have been
		// requested.
		objectToEnableOnEnd.SetActive(true);
		tutorialPanel.Show(false);
		uiController.InitUI();
	}

}
