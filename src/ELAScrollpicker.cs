/*
 * Loads grade-subject pairs from the server and keeps only those with subject_id 2, offering them
 * as "grade subject" names that map to and from their ids. FetchRemoteData shows the localized
 * StartingValue if nothing is picked yet, then requests the list. GradeCallback waits, retries on
 * an expired token, and fills elaDict and elaIDDict. An id given through setOverrideID before the
 * reply replaces the shown name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class ELAScrollpicker : OpenScrollpickerWithRemoteData {
	public string StartingValue;
	public bool isSpanish;
	
	UserGradeSubjects[] m_AvailableTypes;
	Dictionary<string, string> elaDict = new Dictionary<string, string>();
	Dictionary<string, string> elaIDDict = new Dictionary<string, string>();
	string overrideID = string.Empty;
	/// <summary>
	/// GetValue falls back to this text until SetValue replaces it.
	/// </summary>
	string _valueId = "0";

	public override void FetchRemoteData() {
		if (Value0 == null) {
			Value0 = Localization.Get (StartingValue);
		}
		GameEvents.ShowSpinner(true);
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GRADE_SUBJECTS);
		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, GradeCallback);
		if (apiSuccess == true){
			Debug.Log("Success going up!");
		}
		else{
			GameEvents.ShowSpinner(false);
			Debug.Log("no success going up! D:");
		}
	}
	private IEnumerator GradeCallback(WWW request) {
		yield return request;
		if(request == null) yield break;

		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text)){
			Debug.Log("Signature expired, retrying search game");
			FetchRemoteData();
			yield break;
		}

		m_AvailableTypes = GeniusJSON.FromJSON<UserGradeSubjects>(request.text);
		List<string> gradesList = new List<string>();
		foreach(UserGradeSubjects type in m_AvailableTypes){
			if(type.subject_id == 2){
				// E.g. grade_name "Grade 3" and subject_name "Reading" give the key "Grade 3
				// Reading".
				string name = type.grade_name + " " + type.subject_name;
 				elaDict.Add(name, type.id.ToString());
				elaIDDict.Add(type.id.ToString(), name);
				gradesList.Add(name);
			}
		}
		// Unlike the other pickers, no default is taken from the list, so Value0 keeps
		// StartingValue unless an override applies.
		if(!string.IsNullOrEmpty(overrideID)) {
			Value0 = GetNameForID(overrideID);
		}

		toSend.Add(gradesList);
		GameEvents.ShowSpinner(false);
	}

	public string GetValue(){
		// Value0 must be non-null here, as ContainsKey rejects a null key.
		if(elaDict != null && elaDict.ContainsKey(Value0)){
			return elaDict[Value0];
		}
		
		else{
			return _valueId;
		}
	}

	public void SetValue(string value, string valueId){
		_valueId = valueId;
		Value0 = value;
		
	}

	public string GetNameForID(string id) {
		if(elaIDDict != null && elaIDDict.ContainsKey(id)) {
			return elaIDDict[id];
		}
		return string.Empty;
	}

	public void setOverrideID(string id) {
		overrideID = id;
	}
}
