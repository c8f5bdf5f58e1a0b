/*
 * Shows the students of the class chosen in a ClassScrollpicker and lets the teacher add students
 * or open the add-class form. Closing the picker raises ClassSelected, which reloads rows only
 * when the class id changed or a kid was just added. After OnKidAdded, the _override flag makes it
 * reselect the current class, so the entry from the picker's latest fetch is loaded.
 * LoadKidsFromaClass runs as a coroutine that clears old rows, adds new ones and repositions in
 * steps 0.2 s apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Models;

public class Teacher_MyClasses_Controller : MonoBehaviour {
	public UITable Table;
	public UITable KidsGrid;
	public GameObject SelectItem_Prefab;
	public ClassScrollpicker SelectClass;
	public GameObject AddKid;
	public GameObject Addkid_Prefab;
	public UIScrollView ScrollView;
	public GameObject AddClass_Prefab;

	private ClassData _cd;
	private bool _override;

	void OnEnable () {
		GameEvents.OnScrollpickerClosed += ClassSelected;
		GameEvents.OnKidAdded += KidAdded;
		GameEvents.OnKidCanceled += KidCanceled;

	}

	void OnDisable () {
		GameEvents.OnScrollpickerClosed -= ClassSelected;
		GameEvents.OnKidAdded -= KidAdded;
		GameEvents.OnKidCanceled -= KidCanceled;
	}

	void KidCanceled () {
		Invoke("RepositionTable", 0.1f);
	}

	void KidAdded () {
		_override = true;
		Invoke("RepositionTable", 0.1f);
	}

	void RepositionTable () {
		KidsGrid.Reposition();
		Table.Reposition();
		ScrollView.ResetPosition();
	}

	void ClassSelected () {
		ClassData newCd = null;
		if(!_override){
			newCd = SelectClass.GetValue();
		}
		else{
			// SetValue also raises ClassSelected with the matching ClassData before it is read
			// back.
			SelectClass.SetValue(_cd.name, _cd.id);
			newCd = SelectClass.GetValue();
		}
		
		// E.g. closing the picker on the same class 7 with no kid added skips the reload.
		if(_cd == null || _cd.id != newCd.id || _override == true){
			Debug.Log("Got Class selected inside");
			_override = false;
			_cd = newCd;
			GameEvents.ShowSpinner(true);
			StartCoroutine(LoadKidsFromaClass(newCd));
		}
		
	}

	private IEnumerator LoadKidsFromaClass(ClassData data){
		DeleteOldEntries(KidsGrid.transform);
		if(data!= null){
			foreach(KidData kd in data.students){
				GameObject o = NGUITools.AddChild(KidsGrid.gameObject, SelectItem_Prefab);
				KidUI ui = o.GetComponent<KidUI>();
				ui.LoadKidInformation(kd, null);
			}
			yield return new WaitForSeconds(0.2f);
			//perform the second reposition to ensure all actions have finished
			KidsGrid.repositionNow = true;
			KidsGrid.Reposition();

			yield return new WaitForSeconds(0.2f);
			// The grid and add button become visible only after a non-null class has been laid
			// out; a null class just clears the rows.
			KidsGrid.gameObject.SetActive(true);
			
			AddKid.SetActive(true);

			Table.repositionNow = true;
			Table.Reposition();
		}
		
		
		GameEvents.ShowSpinner(false);
	}

	private void DeleteOldEntries(Transform root){
		foreach(Transform t in root){
			// Rows named "all" are kept.
			if(t.gameObject.name != "all"){
				Destroy(t.gameObject);
			}
		}
	}

	public void AddStudentToClass(){
		GameObject o = NGUITools.AddChild(KidsGrid.gameObject, Addkid_Prefab);
		KidUI newKid = o.GetComponent<KidUI>();
		// The new student form gets the class currently shown, so a class must have been selected
		// first.
		newKid._cd = _cd;
		KidsGrid.Reposition();
		Table.Reposition();
	}

	public void Close () {
		Destroy(gameObject);
	}

	public void AddClass () {
		GameObject root = GameObject.Find("UI Root");
		NGUITools.AddChild(root, AddClass_Prefab);
	}
}
