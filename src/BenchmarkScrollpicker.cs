/*
 * Loads benchmark names and ids from the server into a picker and translates between them in both
 * directions. FetchRemoteData sends the request and hides the spinner again when Request returns
 * false. BenchmarkCallback waits, retries on an expired token, then fills benchmarkDict with name
 * to id and benchmarkIDDict with id to name. An id stored by setOverrideID before the reply is
 * handled replaces the shown name, and closing the panel raises ReadingBenchmarkChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

public class BenchmarkScrollpicker : OpenScrollpickerWithRemoteData {
	UserBenchmarks[] m_AvailableTypes;
	string _valueId;
	Dictionary<string, string> benchmarkDict = new Dictionary<string, string>();
	Dictionary<string, string> benchmarkIDDict = new Dictionary<string, string>();
	/// <summary>
	/// Empty means no override; it is read only while a reply is handled, so setting it afterwards
	/// has no effect until the next fetch.
	/// </summary>
	string overrideID = string.Empty;

	public override void FetchRemoteData() {
		GameEvents.ShowSpinner(true);
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_BENCHMARKS);
		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, BenchmarkCallback);
		if (apiSuccess == true){
			Debug.Log("Success going up!");
		}
		else{
			GameEvents.ShowSpinner(false);
			Debug.Log("no success going up! D:");
		}
	}
	private IEnumerator BenchmarkCallback(WWW response) {
		yield return response;
		if(response == null){
			GameEvents.ShowSpinner(false);
			yield break;
		}

		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text)){
			Debug.Log("Signature expired, retrying search game");
			FetchRemoteData();
			yield break;
		}

		m_AvailableTypes = GeniusJSON.FromJSON<UserBenchmarks>(response.text);
		List<string> benchmarkList = new List<string>();
		foreach (UserBenchmarks type in m_AvailableTypes){
			benchmarkList.Add(type.name);
			benchmarkDict.Add(type.name, type.id.ToString());
			benchmarkIDDict.Add(type.id.ToString(), type.name);
			// Only an unset Value0 takes a default, which is the first benchmark in reply order.
			if(Value0 == null){
				Value0 = type.name;
			}
		}
		if(!string.IsNullOrEmpty(overrideID)) {
			// An override id missing from the reply leaves Value0 empty.
			Value0 = GetNameForID(overrideID);
		}

		toSend.Add(benchmarkList);
		GameEvents.ShowSpinner(false);
	}

	public string GetValue(){
		// benchmarkDict is set when the object is built and never reassigned here, so this returns
		// the shown name; GetIDValue gives the id.
		if(benchmarkDict != null){
			return Value0;
		}
		
		else{
			return _valueId;
		}
	}

	public string GetIDValue(){
		if(benchmarkDict != null && Value0 != null && benchmarkDict.ContainsKey(Value0)){
			// A name that is not a known benchmark gives the id passed to SetValue.
			return benchmarkDict[Value0];
		}
		
		else{
			return _valueId;
		}
	}

	public void SetValue(string value, string valueId){
		_valueId = valueId;
		Value0 = value;
		
	}

	public override void HidePanel ()
	{
		base.HidePanel ();
		GameEvents.ReadingBenchmarkChanged();
	}

	public string GetNameForID(string id) {
		if(benchmarkIDDict != null && benchmarkIDDict.ContainsKey(id)) {
			return benchmarkIDDict[id];
		}
		return string.Empty;
	}

	public void setOverrideID(string id) {
		overrideID = id;
	}
}
