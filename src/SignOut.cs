/*
 * On click, deletes the stored credentials and loads the start scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SignOut : MonoBehaviour
{

    private void OnClick()
    {
        Globals.DeleteUserCredentials();
        SceneManager.LoadScene("01_Start");
    }

}
