/*
 * Holds a reference to a submit button; its OnEnable has an empty body.
 */
using UnityEngine;

public class HideSubmitOnWebgl : MonoBehaviour {

    public GameObject submitButton;

	void OnEnable () {
	}
}
