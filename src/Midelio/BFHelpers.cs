// Midelio.BFHelpers: scene loading for the loading scene (AssetManagerChangeScene), with the
// project's spinner shown while the next scene comes up.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midelio
{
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
