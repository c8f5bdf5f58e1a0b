/*
 * On click, stores this object's GameId in Globals and loads the Game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class assignment : MonoBehaviour 
{
	public uint GameId;


    void OnClick()
    {
		Globals.SetGameID(GameId);
        SceneManager.LoadScene("Game");
    }
}
