/*
 * Loads a game's info and its reflections from the web API, shows the first two reflections in a
 * grid, and sends a new reflection typed by the user. All requests use _gameId, which
 * LoadReflectionPanel or LoadRatePanel set along with _isInGame. _isInGame decides which event a
 * sent reflection raises. After sending, the input is cleared, the grid emptied and the
 * reflections fetched again. Each callback answers a token failure by repeating its own request.
 */
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Utility;
using UnityEngine;
using MiniJSON;
using SybeNex.Models;

public class RateController : MonoBehaviour {


	public UIInput Review_Input;


	//Local
	private uint _amountStars;
	/// <summary>
	/// Game id used when neither load method has set one.
	/// </summary>
	private uint _gameId = 9886;
	private bool _isInGame;


	public Sprite FilledStar;
	public Sprite EmptyStar;
	public UI2DSprite[] Stars;
	/// <summary>
	/// Starts empty so the drawing loop does nothing until a reply with comments arrives; a reply
	/// without a resource key keeps the previous list.
	/// </summary>
	List<object> listComments = new List<object>();
	public GameObject UserReview_Prefab;
	public UIGrid ReviewGrid;
	List<string> commentList;
	public GameObject OtherComments;
	
	public void LoadReflectionPanel(uint gameId, bool fromGame)
	{
		_gameId = gameId;
		_isInGame = fromGame;
		GetGameData ();
		Debug.Log ("GetGameDatacalled  ");
		GetReflectionData ();
	}





	public void GetReflectionData()
	{
		Dictionary<string, object> dictHolder = new Dictionary<string, object>();
		dictHolder.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_REFLECTIONS);
		dictHolder.Add(WebKeys.GAME_ID, _gameId);
		bool success = WebAPI.Instance.Request(dictHolder, this.ReviewsCallback);
	}
	public void GetGameData()
	{
		Dictionary<string, object> dictHolder = new Dictionary<string, object>();
		dictHolder.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GAME_INFO);
		dictHolder.Add(WebKeys.GAME_ID, _gameId);
		bool success = WebAPI.Instance.Request(dictHolder, this.GameDataCallback);
		Debug.Log ("GetGameDatacalled  ");
	}

	/// <summary>
	/// Only logs the hifive count and the user's hifive from the reply; nothing on screen changes.
	/// </summary>
	IEnumerator GameDataCallback(WWW response)
	
	{
		yield return response;

		if (WebAPI.Instance.CheckForTokenFailure(response.text))
		{
			Debug.Log("Signature expired, retrying search game");
			GetGameData();
			yield break;
		}


		Debug.Log ("Game data Response text =  " + response.text);
		var dictionaryRoot = Json.Deserialize(response.text) as Dictionary<string, object>;


		Debug.Log("hifive count = " + dictionaryRoot["hifive_count"]);
		Debug.Log("userhifive = " + dictionaryRoot["user_hifive"]);

	}


	/// <summary>
	/// Reflections sit at resource.comments, each a dictionary with username, image and comment.
	/// The JsonUtility parse only feeds the logged count.
	/// </summary>
	IEnumerator ReviewsCallback(WWW response)
	{
		yield return response;
		
		if (WebAPI.Instance.CheckForTokenFailure(response.text))
		{
			Debug.Log("Signature expired, retrying search game");
			GetReflectionData();
			yield break;
		}

		
		Debug.Log ("Response text =  " + response.text);
		var dictionaryRoot = Json.Deserialize(response.text) as Dictionary<string, object>;
		
		var dictionaryResourceNext = new Dictionary<string, object>();
		var commentNext = new Dictionary<string, object>();

		SybeNex.Models.CommentsData testlist = new CommentsData();
		
		testlist = JsonUtility.FromJson<SybeNex.Models.CommentsData> (response.text);
		Debug.Log ("test comments data size = " + testlist.comments.Count);
		
				if (dictionaryRoot.ContainsKey("resource"))
				{
					dictionaryResourceNext = dictionaryRoot["resource"] as Dictionary<string, object>;
					if (dictionaryResourceNext.ContainsKey("comments"))
					{
						listComments = dictionaryResourceNext["comments"] as List<object>;
					}
					else
					{
						Debug.Log ("Comments key not found");
					}
				}
				else
				{
					Debug.Log ("Resources key not found");
				}
		
		// The loop visits every comment but builds rows only for the first two; for five comments,
		// two rows appear. OtherComments shows once any row is built.
		for (int i = 0; i < listComments.Count; i++) {
			if(i <2)
			{
				commentNext = listComments[i] as Dictionary<string, object>;
				OtherComments.SetActive(true);
				GameObject obj = NGUITools.AddChild(ReviewGrid.gameObject,UserReview_Prefab);
				obj.GetComponent<UserReview>().LoadUserReview(commentNext["username"].ToString(), commentNext["image"].ToString(), commentNext["comment"].ToString());
			}
			
		}
		ReviewGrid.Reposition();
	}

	public void SubmitReflection()
	{
		// Empty input sends nothing and leaves the spinner off.
		if (Review_Input.value != string.Empty)
		{
			GameEvents.ShowSpinner(true);

			Debug.Log ("Submitting Reflections started");
			Dictionary<string, object> dictHolder = new Dictionary<string, object>();
			dictHolder.Add (WebKeys.METHOD_NAME, WebValues.METHOD_SEND_REFLECTIONS);
			dictHolder.Add (WebKeys.GAME_ID, _gameId);
			dictHolder.Add (WebKeys.REFLECTION, Review_Input.value);
			bool success = WebAPI.Instance.Request(dictHolder, this.SendReflectionsCallback);
		}

	}

	IEnumerator SendReflectionsCallback(WWW response)
	{
		yield return response;

		// The spinner is hidden before the token check; a retry calls SubmitReflection, which
		// shows it again and resends the current input.
		GameEvents.ShowSpinner(false);
		
		Debug.Log ("Send reflections Response text =  " + response.text);
		if(WebAPI.Instance.CheckForTokenFailure(response.text))
		{
			Debug.Log("Signature expired, retrying search game");
			SubmitReflection();
			yield break;
		}
		if (_isInGame) {
			GameSceneEvents.SubmitRating ();	
		} else {
			GameEvents.ReflectionSubmitted(_gameId);	
		}
		ResetReflections();
	}
	/// <summary>
	/// Clears the input, removes the old review rows and fetches reflections again to rebuild the
	/// grid.
	/// </summary>
	private void ResetReflections()
	{
		Review_Input.value = string.Empty;
		foreach (Transform child in ReviewGrid.gameObject.transform) {
			GameObject.Destroy (child.gameObject);
		}
		GetReflectionData ();
	}

	/// <summary>
	/// Sets the game and mode and prefills the input with a previous comment, without sending any
	/// request.
	/// </summary>
	public void LoadRatePanel(uint rating, string comment, uint gameId, bool fromGame)
	{
		_isInGame = fromGame;
		_gameId = gameId;
		Review_Input.value = comment;
	}

	/// <summary>
	/// NGUI sends OnClick to this object when it is clicked, which closes the panel.
	/// </summary>
	void OnClick ()
	{
		HideRatePanel();
	}

	public void HideRatePanel ()
	{
		Destroy(gameObject);
	}
}
