/*
 * When clicked, adds a registration panel in edit mode under the UI Root; a back event destroys it
 * and unsubscribes the handler.
 */
using UnityEngine;
using Midelio;

public class EditProfile : MonoBehaviour
{
	public GameObject RegistrationPanel;
	GameObject _instance;

	void OnClick()
	{
		BFEventsGameFlow.OnBack += CloseRegister;

		_instance = NGUITools.AddChild(GameObject.Find("UI Root"), RegistrationPanel);
		_instance.GetComponent<RegisterController>().Edit();
	}

	void CloseRegister(int panelId)
	{
		Destroy(_instance);
		BFEventsGameFlow.OnBack -= CloseRegister;
	}	
}
