/*
 * Fills a picker with approver usernames from the server and maps a picked name back to its user
 * id. FetchRemoteData shows the spinner and sends the approver-list request. ApproverListCallback
 * waits for the reply and calls FetchRemoteData again when CheckForTokenFailure reports an expired
 * token. On success it adds teachers, then parents, to one name list and to approversDict.
 * GetValue gives the id for Value0 when it is a fetched name, otherwise the id last stored by
 * SetValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class ApproverScrollpicker : OpenScrollpickerWithRemoteData {
	public bool Subjects;
	
	Dictionary<string, string> gradesDict = new Dictionary<string, string>();
	/// <summary>
	/// Maps username to id as text for teachers and parents alike; each username must be unique
	/// across both lists, as Dictionary.Add throws on a repeated key.
	/// </summary>
	Dictionary<string, string> approversDict = new Dictionary<string, string>();
	List<UserInfo> listTeachers = new List<UserInfo>();
	List<UserInfo> listParents = new List<UserInfo>();
	string _valueId;

	public override void FetchRemoteData() {
		GameEvents.ShowSpinner(true);
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_APPROVER_LIST);
		GeniuSingleton<WebAPI>.Instance.Request(request, ApproverListCallback);
	}

	public string GetValue(){
		if(approversDict != null && Value0 != null && approversDict.ContainsKey(Value0)){
			// A name that is not a known username gives the id passed to SetValue.
			return approversDict[Value0];
		}

		else{
			return _valueId;
		}
	}

	public void SetValue(string value, string valueId){
		UnityEngine.Debug.Log("Set value called = " + value + " " + valueId);
		_valueId = valueId;
		Value0 = value;
		
	}

	public void GetApproverList(){
		
	}

	private IEnumerator ApproverListCallback(WWW response) {
		UnityEngine.Debug.Log ("getting approver list");
		// Yielding the WWW suspends the coroutine until the download completes, so text and error
		// are ready below.
		yield return response;
		GameEvents.ShowSpinner(false);
		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text)){
			Debug.Log("Signature expired, retrying search game");
			FetchRemoteData();
			yield break;
		}
		// A reply with an error adds no names and raises no success event; the spinner was already
		// hidden above.
		if(response.error == null)
		{
			UnityEngine.Debug.Log("approver data = " + response.text);
			UserApproversList availableTypes = new UserApproversList();
			availableTypes = JsonUtility.FromJson<UserApproversList>(response.text);
			List<string> approverList = new List<string>();
			if(availableTypes.Teachers.Count > 0){
				listTeachers = availableTypes.Teachers;
				for (int i = 0; i < listTeachers.Count; i++){
					approverList.Add(listTeachers[i].username);
					approversDict.Add(listTeachers[i].username, listTeachers[i].id.ToString());
					UnityEngine.Debug.Log("approver id = " + listTeachers[i].id);
				}
			}
			else{
				UnityEngine.Debug.Log("Teachers key not found");
			}
			
			if(availableTypes.Parents.Count > 0){
				listParents = availableTypes.Parents;
				for (int i = 0; i < listParents.Count; i++){
					approverList.Add(listParents[i].username);
					approversDict.Add(listParents[i].username, listParents[i].id.ToString());
				}
			}
			else{
				UnityEngine.Debug.Log("Parents key not found");
			}
			
			// Teachers precede parents in this single list, e.g. two teachers and one parent give
			// three entries in that order.
			toSend.Add(approverList);
			InformationEvents.GetApproversSucceeded();
		}
	}
}
