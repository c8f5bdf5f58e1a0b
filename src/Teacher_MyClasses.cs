/*
 * Clicking adds a Mykids_Prefab instance under the scene's "UI Root" object.
 */
using UnityEngine;

public class Teacher_MyClasses : MonoBehaviour {
	public GameObject Mykids_Prefab;

	void OnClick () {
		GameObject root = GameObject.Find("UI Root");
		NGUITools.AddChild(root, Mykids_Prefab);
	}
}
