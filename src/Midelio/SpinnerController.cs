/*
 * Shows or hides the spinner container when GameEvents.ShowSpinner is raised. It also hides the
 * container whenever a scene finishes loading, so a spinner left on does not carry into the next
 * scene. Both handlers are attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midelio
{
    public class SpinnerController : MonoBehaviour {

        public GameObject Container;

        private void OnEnable()
        {
            GameEvents.OnShowSpinner += ShowSpinner;
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        private void OnDisable()
        {
            GameEvents.OnShowSpinner -= ShowSpinner;
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            Container.SetActive(false);
        }

        private void ShowSpinner(bool value)
        {
            Container.SetActive(value);
        }

    }
}
