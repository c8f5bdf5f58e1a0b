using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Utility;

/// <summary>
/// Form that sends a new class to the server and removes itself once the server answers.
/// </summary>
public class Teacher_AddClass : MonoBehaviour {
	public UIInput ClassName_Input;
	public GradesScrollpicker ClassGrade_Input;
	public ClassTypeScrollpicker ClassType_Input;
	
	public void AddNewClass(){
		GameEvents.ShowSpinner(true);
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add(WebKeys.METHOD_NAME, WebValues.METHOD_ADD_CLASS);
		request.Add(WebKeys.CLASS_NAME, ClassName_Input.value);
		request.Add(WebKeys.CLASS_TYPE_ID, ClassType_Input.GetValue());
		request.Add(WebKeys.GRADE_ID, ClassGrade_Input.GetValue());
		// A single space is sent as the description.
		request.Add(WebKeys.CLASS_DESCRIPTION, " ");

		bool apiSuccess = GeniuSingleton<WebAPI>.Instance.Request(request, AddCallback);
		if (apiSuccess == false){
			GameEvents.ShowSpinner(false);
		}
		else{
			
		}
	}

	private IEnumerator AddCallback(WWW request) {
		yield return request;

		// Verify if the token has expired; if it has, get a new one and try again.
		if(GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text)){
			Debug.Log("Signature expired, retrying scored");
			// Sends the whole form again after a token failure, reading the inputs as they are at
			// that moment.
			AddNewClass();
			yield break;
		}

		// A failed request leaves the form open, so the class can be sent again.
		if(!string.IsNullOrEmpty(request.error)){
			GameEvents.ShowSpinner(false);
			yield break;
		}
		
		GameEvents.ShowSpinner(false);
		// Raised before this object is destroyed, so listeners such as ClassScrollpicker refetch
		// their class list.
		GameEvents.ClassAdded();
		Cancel ();
	}

	public void Cancel(){
		Destroy(gameObject);
	}
}
