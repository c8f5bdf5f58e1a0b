/*
 * Shows up to five students from a class fetched from the server as rows in an NGUI table and
 * reports how many more can be added. OnEnable subscribes to the kid events and fetches the list.
 * ParentCallback parses the reply into a ClassData, and LoadKidsFromaClass creates one row per
 * student, sets Message and hides the add button when full. Adding or editing a kid destroys the
 * rows and refetches, a cancel only repositions, and a deletion updates the count locally without
 * a request. Children whose names contain an underscore, such as "w_AddKid", survive each
 * clearing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class MyKids_Controller: MonoBehaviour {
	public UITable KidsTable;
	public UIScrollView ScrollView;
	public GameObject Kid_Prefab;
	public GameObject AddKid_Prefab;
	public GameObject AddButton;

	/// <summary>
	/// Holds the remaining-slots text, rebuilt from the amount_kids format after each load or
	/// deletion.
	/// </summary>
	[HideInInspector] public string Message = "";

	/// <summary>
	/// Holds the last parsed reply; it is null until the first load finishes, and KidDeleted reads
	/// it.
	/// </summary>
	private ClassData _classData;

	public void OnEnable () {

		GameEvents.OnKidAdded += KidAdded;
		GameEvents.OnKidCanceled += KidCanceled;
		GameEvents.OnKidEdited += KidEdited;
		GameEvents.OnKidDeleted += KidDeleted;
		
		GameEvents.ShowSpinner(true);
		GetKids();
	}

	public void GetKids(){
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_KIDS);
		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, ParentCallback);
		if (apiSuccess == false){
			GameEvents.ShowSpinner(false);
		}
		else{
			
		}
	}

	void OnDisable() {
		GameEvents.OnKidAdded -= KidAdded;
		GameEvents.OnKidCanceled -= KidCanceled;
		GameEvents.OnKidEdited -= KidEdited;
		GameEvents.OnKidDeleted -= KidDeleted;
	}

	void KidAdded () {
		Transform parent = KidsTable.transform;
		// Destroy takes effect at the end of the frame, so childCount does not shrink while this
		// loop runs.
		for(int i = 0; i < parent.childCount; i++){
			Transform child = parent.GetChild(i);
			if(!child.gameObject.name.Contains("_")){
				Destroy(child.gameObject);
			}
		}
		ScrollView.ResetPosition();

		GameEvents.ShowSpinner(true);
		GetKids();
	}

	void KidEdited () {
		Transform parent = KidsTable.transform;
		for(int i = 0; i < parent.childCount; i++){
			Transform child = parent.GetChild(i);
			if(!child.gameObject.name.Contains("_")){
				Destroy(child.gameObject);
			}
		}
		ScrollView.ResetPosition();
		
		GameEvents.ShowSpinner(true);
		GetKids();
	}

	void KidCanceled () {
		// Invoke calls RepositionTable by name after a 0.1 s delay.
		Invoke("RepositionTable", 0.1f);
	}

	void KidDeleted () {
		// Drops one student from the last fetched list, so each deletion counts one fewer. With 5
		// students the message offers 1 free slot and the add button shows again.
		if(_classData.students.Count > 0) _classData.students.RemoveAt(0);
		int numKids = Mathf.Clamp(_classData.students.Count, 0, 5);
		Message = string.Format(Localization.Get("amount_kids"), (5-numKids));
		AddButton.SetActive((5-numKids) != 0);
		Invoke("RepositionTable", 0.1f);
	}
	
	void RepositionTable () {
		KidsTable.Reposition();
		ScrollView.ResetPosition();
	}

	private IEnumerator ParentCallback(WWW request) {
		yield return request;
		if(request == null) yield break;

		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text)){
			Debug.Log("Signature expired, retrying search game");
			GetKids();
			yield break;
		}
		UnityEngine.Debug.Log(request.text);

		ClassData responseData = new ClassData();
		// Fills the new ClassData in place from the reply's matching fields.
		JsonUtility.FromJsonOverwrite(request.text, responseData);

		LoadKidsFromaClass(responseData);
		GameEvents.ShowSpinner(false);

	}

	void LoadKidsFromaClass(ClassData data){
		_classData = data;
		int numKids = Mathf.Clamp(data.students.Count, 0, 5);
		for(int i = 0; i < numKids; i++){
			KidData kd = data.students[i];

			GameObject o = NGUITools.AddChild(KidsTable.gameObject, Kid_Prefab);
			KidUI ui = o.GetComponent<KidUI>();
			ui.LoadKidInformation(kd, null);
		}

		numKids = Mathf.Clamp(data.students.Count, 0, 5);
		Message = string.Format(Localization.Get("amount_kids"), (5 - numKids));
		// This only hides the button; KidDeleted is what shows it again.
		if((5-numKids) == 0) AddButton.SetActive(false);
		KidsTable.repositionNow = true;
		KidsTable.Reposition();
	}

	private void DeleteOldEntries(Transform root){
		for(int i = 0; i < root.childCount; i++){
			Transform child = root.GetChild(i);
			if(!child.gameObject.name.Contains("_")){
				Destroy(child.gameObject);
			}
		}
		// Deactivates this panel after queuing the rows for destruction.
		gameObject.SetActive(false);
	}

	public void AddKid_Button () {
		GameObject o =  NGUITools.AddChild (KidsTable.gameObject, AddKid_Prefab);
		// The underscore in the name keeps this row when the table is cleared.
		o.name = "w_AddKid";
		KidsTable.Reposition();
	}

	public void HidePanel () {
		DeleteOldEntries(KidsTable.transform);
	}

	public void AddKid () {
		NGUITools.AddChild (gameObject, AddKid_Prefab);
	}
}
