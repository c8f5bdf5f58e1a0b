/*
 * Fills a picker with graphics-bank category names from the server and returns the id of the
 * picked one. FetchRemoteData first shows the localized StartingValue when nothing is picked, then
 * sends the request without showing the spinner. CategoriesCallback waits, retries on an expired
 * token, records each name with its id in categoryDict and hides the spinner. The first category
 * becomes the default only when Value0 is still null after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class CategoryScrollpicker : OpenScrollpickerWithRemoteData {
	public string StartingValue;
	GraphicsBankCategoryData[] m_AvailableTypes;
	Dictionary<string, string> categoryDict = new Dictionary<string, string>();
	string _valueId = string.Empty;

	public override void FetchRemoteData() {
	
		if (Value0 == null) {
			Value0 = Localization.Get (StartingValue);
		}

		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GRAPHICS_BANK_CATAGORIES);
		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, CategoriesCallback);
		if (apiSuccess == true){
			Debug.Log("Success going up!");
		}
		else{
			GameEvents.ShowSpinner(false);
			Debug.Log("no success going up! D:");
		}
	}
	private IEnumerator CategoriesCallback(WWW request) {
		yield return request;
		// A null reply ends the coroutine without touching the spinner.
		if(request == null) yield break;
		Debug.Log(request.text);

		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text)){
			Debug.Log("Signature expired, retrying search game");
			FetchRemoteData();
			yield break;
		}

		m_AvailableTypes = GeniusJSON.FromJSON<GraphicsBankCategoryData>(request.text);

		List<string> categoryList = new List<string>();
		foreach (GraphicsBankCategoryData type in m_AvailableTypes){
			categoryList.Add(type.name);
			// Names must be unique within a reply, as Dictionary.Add throws on a repeated key.
			categoryDict.Add(type.name, type.id.ToString());
			if(Value0 == null){
				Value0 = type.name;
			}
		}
		toSend.Add(categoryList);
		GameEvents.ShowSpinner(false);
	}

	public string GetValue(){
		// Returns the id given to SetValue, empty unless set, for the starting text or any unknown name.
		if(categoryDict != null && categoryDict.ContainsKey(Value0)){
			return categoryDict[Value0];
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
