using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midelio
{
    /// <summary>
    /// Scene loading for the loading scene, with the spinner shown while the next scene comes up.
    /// </summary>
    public class BFHelpers : Singleton<BFHelpers>
    {
        /// <summary>
        /// SpinnerController hides the spinner again when the scene has loaded.
        /// </summary>
        public void LoadLevel(string sceneName, bool showSpinner)
        {
            if (showSpinner)
            {
                GameEvents.ShowSpinner(true);
            }
            SceneManager.LoadScene(sceneName);
        }
    }
}
