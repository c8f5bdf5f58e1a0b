/*
 * On the first click only, shows the spinner, loads the '03_Gamelist' scene and sets the
 * 'BackFromGame' PlayerPrefs value to 1.
 */
using UnityEngine;

public class BackToGamelist : MonoBehaviour 
{
    #region Private Fields

    private bool _pressed = false;

    #endregion


    /////////////////
    /// UI Messages
    /////////////////

    public void OnClick()
    {
        if (!_pressed)
        {
            GameEvents.ShowSpinner(true);
            _pressed = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("03_Gamelist");
            PlayerPrefs.SetInt("BackFromGame", 1);
        }
    }
	
}
