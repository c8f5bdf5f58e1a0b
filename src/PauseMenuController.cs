/*
 * Modal pause panel showing the current word's picture.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class PauseMenuController : MonoBehaviour {

	public Action OnResumeCallback;
	public Image image;

	public string mobilePrevScene = "03_Gamelist";
	public string webglPrevScene = "WebGL_Start";

	public void SetImage ( Sprite newImage ) {
		// With no sprite, the image's parent is hidden.
		if ( newImage != null )
		{
			image.sprite = newImage;
		}
		else
		{
			image.transform.parent.gameObject.SetActive(false);
		}
	}

	public void OnResume () {
		// OnResumeCallback must already be set, as GameController.OnPause does.
		gameObject.SetActive ( false );
		OnResumeCallback.Invoke();
	}
}
