/*
 * Lists classes as "name (id)" entries and returns the ClassData behind the picked entry.
 * FetchRemoteData sends the classes request and resets the shown text to the localized
 * select_class prompt. ClassesCallback stores the parsed classes on InformationController and
 * fills classDict with the same labels. While enabled, the picker refetches on OnClassAdded and
 * OnKidAdded. A new class clears the lists first. A new kid sets _sendClassSelected, so the
 * callback picks the first class while the text is still the prompt and raises ScrollpickerClosed
 * instead of hiding the spinner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class ClassScrollpicker : OpenScrollpickerWithRemoteData {
	public bool Subjects;
	Dictionary<string, ClassData> classDict = new Dictionary<string, ClassData>();
	bool _sendClassSelected;
	
	ClassData _valueId;

	public override void FetchRemoteData() {
		GameEvents.ShowSpinner(true);
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_ClASSES);
		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, ClassesCallback);
		if (apiSuccess == false){
			GameEvents.ShowSpinner(false);
		}
		else{
			
		}
		Value0 = Localization.Get("select_class");
	}
	void OnEnable () {
		GameEvents.OnKidAdded += KidAdded;
		GameEvents.OnClassAdded += ClassAdded;
	}

	void OnDisable () {
		GameEvents.OnKidAdded -= KidAdded;
		GameEvents.OnClassAdded -= ClassAdded;
	}
	void ClassAdded () {
		_instance = null;
		toSend = new List<List<string>>();
		classDict = new Dictionary<string, ClassData>();
		FetchRemoteData();
	}
	void KidAdded () {
		classDict = new Dictionary<string, ClassData>();
		_sendClassSelected = true;
		FetchRemoteData();
	}

	private IEnumerator ClassesCallback(WWW request) {
		yield return request;
		if(request == null) yield break;

		// Expiry is detected here by searching the reply text for the message itself rather than
		// through CheckForTokenFailure.
		if(request.text.Contains("Signature has expired")){
			Debug.Log("Signature expired, retrying search game");
			FetchRemoteData();
			yield break;
		}

		Debug.Log(request.text);
		List<string> classList = new List<string>();

		Midelio.Singleton<InformationController>.Instance.classes = JsonUtility.FromJson<ClassListData>(request.text).classes;
		foreach (ClassData type in Midelio.Singleton<InformationController>.Instance.classes){
			// Labels carry the id, e.g. a class "Math" with id 7 shows as "Math (7)", so classes
			// sharing a name stay distinct keys.
			classList.Add(type.name + " (" + type.id + ")");
			classDict.Add(type.name + " (" + type.id + ")", type);
			if(_sendClassSelected && !string.IsNullOrEmpty(Value0) && Value0 == Localization.Get("select_class")){
				Value0 = type.name + " (" + type.id + ")";
			}
		}
		toSend.Add(classList);
		if(_sendClassSelected){
			Debug.Log ("Seding class selelcted event");
			GameEvents.ScrollpickerClosed();
			_sendClassSelected = false;

		}
		else{
			GameEvents.ShowSpinner(false);
			Debug.Log ("Hiding Spinner...");
		}
	}

	public ClassData GetValue(){
		if(classDict != null && classDict.ContainsKey(Value0)){
			return classDict[Value0];
		}
		
		else{
			return _valueId;
		}
	}

	//used to edit a sutent's class, sets the class value
	public override void SetValue(string value, int valueId){
		// This rebuilds the label in the callback's format; the dictionary lookup throws
		// KeyNotFoundException unless that class is already in classDict.
		Value0 = value + " (" + valueId + ")";
		GameEvents.ClassSelected(classDict[Value0]);
		Debug.Log("Class selected");
	}
}
