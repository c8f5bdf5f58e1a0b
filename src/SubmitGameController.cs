/*
 * Sends a game to an approver chosen by a student. LoadSubmitGamePanel stores the game and its
 * list item and must run before SubmitForApproval, which sends the game id and the picked
 * approver's id. For students, the approver picker's OnClick runs whenever InformationEvents
 * reports approvers. SubmitCallback resends on a token failure.
 */
using UnityEngine;
using SybeNex.Models;
using System.Collections;
using SybeNex.Net;
using SybeNex.Utility;
using System.Collections.Generic;
using UnityEngine.UI;

public class SubmitGameController : MonoBehaviour {

	public UIInput MessageToApprover;
	public ApproverScrollpicker ApproverSP;
	private GameItemController _controller;
	private SearchGameData _gameData;

	public string VideoName{ get { return _gameData != null ? _gameData.title : string.Empty; } }

	/// <summary>
	/// Subscribing and unsubscribing test the same access string, so the handler added on enable is
	/// removed on disable as long as access has not changed.
	/// </summary>
	void OnEnable()
	{
		if (Midelio.Singleton<InformationController>.Instance.access.Contains("student")) {
						InformationEvents.OnGetApproversSucceeded += GetApprovers;
		}
	}
	
	void OnDisable()
	{

		if (Midelio.Singleton<InformationController>.Instance.access.Contains("student")) {
						InformationEvents.OnGetApproversSucceeded -= GetApprovers;
		}
	}


	public void LoadSubmitGamePanel(SearchGameData data, GameItemController cont)
	{

		_controller = cont;
		_gameData = data;
		MessageToApprover.text = string.Empty;
		Debug.Log ("Finshed LoadSubmitGamePanel");

	}

	public void GetApprovers()
	{
		// The handler is subscribed only for students, and the same check guards the call.
		if (Midelio.Singleton<InformationController>.Instance.access.Contains("student")) {
			ApproverSP.OnClick();
		}
	}

	public void SubmitForApproval()
	{
		Debug.Log ("SubmitForApproval ");


		Debug.Log ("SubmitForApproval " + ApproverSP.GetValue());

		GameEvents.ShowSpinner(true);
		Debug.Log("Get Approver list for approverscrolist = ");

		Dictionary<string, object> dictHolder = new Dictionary<string, object>();
		dictHolder.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_APPROVER);
		dictHolder.Add(WebKeys.RESOURCE_ID, _gameData.id);
		dictHolder.Add(WebKeys.USER_ID, ApproverSP.GetValue());
		bool success = WebAPI.Instance.Request(dictHolder, this.SubmitCallback);
	}

	public void DestroyPanel()
	{
		Destroy( gameObject );
	}

	/// <summary>
	/// A token failure resends with the same game and the picker's current approver.
	/// </summary>
	IEnumerator SubmitCallback(WWW request)
	{
		yield return request;
		
		if (request == null)
		{	
			yield break;
		}

		if(WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			SubmitForApproval();
			 yield break;
		}

		// A failed request keeps the status and the panel, so the user can send it again.
		if (!string.IsNullOrEmpty(request.error))
		{
			GameEvents.ShowSpinner(false);
			yield break;
		}

		Debug.Log(request.text);
		// A successful response sets the game's status to "2" and closes the panel.
		_controller.ApplyStatus("2");
		GameEvents.ShowSpinner(false);
		DestroyPanel();
	}
	
}
