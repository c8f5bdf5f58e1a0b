/*
 * Loads the scene named by gameScene when Start_OnClick is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartController : MonoBehaviour {

	public string gameScene = "Game";

	public void Start_OnClick () {
		SceneManager.LoadScene(gameScene);
	}
}
