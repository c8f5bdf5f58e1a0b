/*
 * Drives a settings panel that switches between a role page, a list of assignments, a list of
 * classes and a single class. The role page follows the access string and guest flag of
 * InformationController. Assignments come from a direct web request and classes from
 * InformationEvents, and both lists fill the same grid. _openWindow records the current view (0
 * role page, 1 assignments, 2 classes, 3 one class) so Back steps up one level.
 */
using System.Collections;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using UnityEngine;
using System.Collections.Generic;

public class SettingsController : MonoBehaviour
{
	public GameObject Student;
	public GameObject Parent;
	public GameObject Teacher;
	public UIGrid MyAssignmentsGrid;
	public GameObject AssignmentPrefab;
	public GameObject ClassPrefab;
	public ClassController Class;
	public GameObject NoAssignments;

	private int _openWindow;
	[HideInInspector]
	public string Title;
	private string _access = "bbb";

	void OnEnable()
	{
		// Access is read on each enable, so the role page matches the current user.
		_access = Midelio.Singleton<InformationController>.Instance.access;
		InformationEvents.OnRequestClassesAndKidsSucceeded += RefreshClasses;
		InformationEvents.OnRequestClassesAndKidsFailed += FailedClassRetrieval;
		DefaultSettings();
	}

	void OnDisable()
	{
		InformationEvents.OnRequestClassesAndKidsSucceeded -= RefreshClasses;
		InformationEvents.OnRequestClassesAndKidsFailed -= FailedClassRetrieval;
	}

	/// <summary>
	/// "student" shows Student, "parent" shows Parent, and "teacher" or "class" shows Teacher. Null
	/// changes nothing, and any other value shows Student. Guests then have all three hidden.
	/// </summary>
	public void DefaultSettings()
	{
		Debug.Log ("Defaultsettings called");
		Title = "My Settings";
		MyAssignmentsGrid.gameObject.SetActive(false);
		if (_access != null)
		Debug.Log ("Access = " + _access);
		if (_access == "student")
		{
			Student.SetActive(true);
			Parent.SetActive(false);
			Teacher.SetActive(false);
		}
		else if (_access == "parent")
		{
			Student.SetActive(false);
			Parent.SetActive(true);
			Teacher.SetActive(false);
		}
		else if (_access == "teacher" || _access == "class")
		{
			Student.SetActive(false);
			Parent.SetActive(false);
			Teacher.SetActive(true);
		}
		else if(_access == null)
		{
			Debug.Log ("Access = null");
		}
		else
		{
			Student.SetActive(true);
			Parent.SetActive(false);
			Teacher.SetActive(false);
		}
		

		if (Midelio.Singleton<InformationController>.Instance.isGuest)
		{
			Student.SetActive(false);
			Parent.SetActive(false);
			Teacher.SetActive(false);
		}
			

	}

	/// <summary>
	/// A token failure calls ShowMyAssignments, which clears the grid and asks again. Otherwise
	/// each assignment becomes a row with its title and game id, and NoAssignments shows when the
	/// list is empty. The spinner is hidden on every path.
	/// </summary>
	IEnumerator AssignmentsLoaded(WWW request)
	{
		yield return request;

		if (request == null)
		{
			GameEvents.ShowSpinner(false);
			yield break;
		}

		if(WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			ShowMyAssignments();
			 yield break;
		}
		
		if (request.error == null)
		{
			AssignmentListData assignmentData = new AssignmentListData();
			assignmentData = JsonUtility.FromJson<AssignmentListData>(request.text);

			if (assignmentData.Assignments.Count <= 0)
			{
				NoAssignments.SetActive(true);
			}
			else
			{
				NoAssignments.SetActive(false);
			}
			
			foreach (SearchGameData gamedata in assignmentData.Assignments)
			{
				GameObject obj = NGUITools.AddChild(MyAssignmentsGrid.gameObject, AssignmentPrefab);
				obj.GetComponentInChildren<UILabel>().text = gamedata.title;
				obj.GetComponentInChildren<assignment>().GameId = gamedata.id;
			}
			GameEvents.ShowSpinner(false);
		}
		else
		{
			Debug.Log (request.error);
			GameEvents.ShowSpinner(false);
		}

		RepositionClassGrid();
		GameEvents.ShowSpinner(false);
	}	
	
	/// <summary>
	/// Destroy takes effect at end of frame, so the old children stay under the parent until then.
	/// </summary>
	void DeleteOldEntries(Transform parent)
	{
		foreach (Transform child in parent)
		{
			Destroy (child.gameObject);
		}
	}
	
	/// <summary>
	/// Hides the role page, clears the shared grid and requests the assignment list for
	/// AssignmentsLoaded to fill.
	/// </summary>
	public void ShowMyAssignments()
	{
		GameEvents.ShowSpinner(true);

		_openWindow = 1;
		
		Title = "My Assignments";

		Student.SetActive(false);
		Parent.SetActive(false);
		Teacher.SetActive(false);
		DeleteOldEntries(MyAssignmentsGrid.transform);
		MyAssignmentsGrid.gameObject.SetActive(true);
		Dictionary<string, object> dictHolder = new Dictionary<string, object>();

		dictHolder.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_ASSIGNMENTS);

		bool success = WebAPI.Instance.Request(dictHolder, this.AssignmentsLoaded);
		// A request that is not sent gets no callback, so the spinner is hidden here.
		if (!success)
			GameEvents.ShowSpinner(false);

	}
	
	#region classes
	
	void RepositionClassGrid()
	{
	}
	
	/// <summary>
	/// Only sends the request; RefreshClasses or FailedClassRetrieval, subscribed in OnEnable,
	/// hides the spinner again.
	/// </summary>
	public void ShowClasses()
	{
		GameEvents.ShowSpinner(true);

		_openWindow = 2;

		Title = "My Classes";

		Student.SetActive(false);
		Parent.SetActive(false);
		Teacher.SetActive(false);
		InformationEvents.RequestClassesAndKids();
	}
	
	/// <summary>
	/// Rebuilds the shared grid with one row per class, each given this controller.
	/// </summary>
	public void RefreshClasses()
	{
		DeleteOldEntries(MyAssignmentsGrid.transform);
		MyAssignmentsGrid.gameObject.SetActive(true);
		foreach (ClassData data in Midelio.Singleton<InformationController>.Instance.classes)
		{
			GameObject obj = NGUITools.AddChild(MyAssignmentsGrid.gameObject, ClassPrefab);
			obj.GetComponent<ClassUI>().LoadInformation(data, this);
		}
		RepositionClassGrid();
		GameEvents.ShowSpinner(false);
	}
	
	public void FailedClassRetrieval()
	{
		GameEvents.ShowSpinner(false);

		RepositionClassGrid();
	}
	
	/// <summary>
	/// Opens one class over the list; Back from here returns to the classes view without reloading
	/// it.
	/// </summary>
	public void ShowClass(ClassData data)
	{
		_openWindow = 3;
		Class.LoadClassInformation(data);
		Class.gameObject.SetActive(true);
	}
	#endregion

	/// <summary>
	/// For example, in the class view (3) Back hides the class and sets 2. A second Back restores
	/// the role page and sets 0, and a third hides the whole panel.
	/// </summary>
	public void Back()
	{
		NoAssignments.SetActive(false);
		if (_openWindow == 0)
			gameObject.SetActive(false);
		
		else if (_openWindow == 1 || _openWindow == 2)
		{
			DefaultSettings();
			_openWindow = 0;
		}
		else if (_openWindow == 3)
		{
			Class.gameObject.SetActive(false);
			_openWindow = 2;
		}
	}
}
