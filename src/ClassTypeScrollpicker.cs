/*
 * Fetches class types into a picker, showing each type name through Localization.Get, and maps the
 * shown text back to the type id. FetchRemoteData shows the spinner and sends the request, hiding
 * the spinner again if Request returns false. ClassTypesCallback waits, retries on an expired
 * token, and defaults Value0 to the first localized name when nothing was set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class ClassTypeScrollpicker : OpenScrollpickerWithRemoteData {
	public bool Subjects;
	ClassTypeData[] m_AvailableTypes;
	Dictionary<string, string> classTypesDict = new Dictionary<string, string>();
	string _valueId;

	public override void FetchRemoteData() {
		GameEvents.ShowSpinner(true);

		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_ClASSES_TYPES);
		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, ClassTypesCallback);
		if (apiSuccess == false){
			GameEvents.ShowSpinner(false);
		}
		else{
			
		}
	}

	private IEnumerator ClassTypesCallback(WWW request) {
		yield return request;
		if(request == null) yield break;

		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text)){
			Debug.Log("Signature expired, retrying search game");
			FetchRemoteData();
			yield break;
		}

		Debug.Log(request.text);
		List<string> classTypesList = new List<string>();
		m_AvailableTypes = GeniusJSON.FromJSON<ClassTypeData>(request.text);
		foreach (ClassTypeData type in m_AvailableTypes){
			classTypesList.Add(Localization.Get(type.name));
			// Keys are the localized text, so GetValue only matches a Value0 in the current
			// language; two types localizing to the same text would make Add throw.
			classTypesDict.Add(Localization.Get(type.name), type.id.ToString());
			
			if(Value0 == null){
				Value0 = Localization.Get(type.name);
			}
		}
		toSend.Add(classTypesList);
		GameEvents.ShowSpinner(false);
	}

	public string GetValue(){
		if(classTypesDict != null && Value0 != null && classTypesDict.ContainsKey(Value0)){
			// An unknown or unset Value0 gives the id passed to SetValue.
			return classTypesDict[Value0];
		}
		
		else{
			return _valueId;
		}
	}

	public void SetValue(string value, string valueId){
		_valueId = valueId;
		Value0 = value;
		
	}
}
