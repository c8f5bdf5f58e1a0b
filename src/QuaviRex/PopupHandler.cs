/*
 * Shows a shared loading panel and fatal error windows for the other screens. Loading is
 * reference-counted: the panel exists while at least one StartLoading has no matching StopLoading,
 * and it shows the latest message. Errors are routed by name: DisplayError stores the text and
 * invokes the method whose name equals the ErrorType value, and each of those methods opens an
 * error window marked fatal.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace QuaviRex
{
    public class PopupHandler : MonoBehaviour
    {
        public GameObject loadingPanelPrefab;
        public GameObject errorWindowPrefab;

        string errorMessage;

        GameObject loadingPanelObjectInstance;

        /// <summary>
        /// Example: two StartLoading calls and one StopLoading leave 1, so the panel stays; the
        /// second StopLoading brings it to 0 and destroys the panel.
        /// </summary>
        int loadingCounter;


        // Singleton
        static PopupHandler _instance;
        public static PopupHandler Instance
        {
            get
            {
                return _instance;
            }
        }


        private void Awake()
        {
            _instance = this;
        }


        public void StartLoading(string message)
        {
            loadingCounter++;

            if (loadingPanelObjectInstance == null)
            {
                loadingPanelObjectInstance = Instantiate(loadingPanelPrefab, transform);
                LoadingPanel loadingPanel = loadingPanelObjectInstance.GetComponent<LoadingPanel>();
                loadingPanel.message.text = message;
            }
            else
            {
                LoadingPanel loadingPanel = loadingPanelObjectInstance.GetComponent<LoadingPanel>();
                loadingPanel.message.text = message;
            }
        }

        public void StopLoading()
        {
            loadingCounter -= 1;

            // Extra StopLoading calls are clamped at zero, so a later StartLoading still creates
            // the panel.
            if (loadingCounter < 0)
            {
                loadingCounter = 0;
            }

            if (loadingCounter == 0)
            {
                if (loadingPanelObjectInstance != null)
                {
                    Destroy(loadingPanelObjectInstance);
                    loadingPanelObjectInstance = null;
                }
            }
        }

        public void DisplayError(ErrorType errorType, string message)
        {
            errorMessage = message;
            // Invoke looks up the method by name, so each ErrorType value passed here needs a
            // method of exactly that name in this class; it runs on a later tick, not inside this
            // call.
            Invoke(errorType.ToString(), 0f);
        }

        void Authentication()
        {
            GameObject go = Instantiate(errorWindowPrefab, transform);
            ErrorWindow errorWindow = go.GetComponent<ErrorWindow>();
            errorWindow.Init(errorMessage, true);
        }

        void GameList()
        {
            GameObject go = Instantiate(errorWindowPrefab, transform);
            ErrorWindow errorWindow = go.GetComponent<ErrorWindow>();
            errorWindow.Init(errorMessage, true);
        }

        void ResourceList()
        {
            GameObject go = Instantiate(errorWindowPrefab, transform);
            ErrorWindow errorWindow = go.GetComponent<ErrorWindow>();
            errorWindow.Init(errorMessage, true);
        }

        void Resource()
        {
            GameObject go = Instantiate(errorWindowPrefab, transform);
            ErrorWindow errorWindow = go.GetComponent<ErrorWindow>();
            errorWindow.Init(errorMessage, true);
        }
    }

    /// <summary>
    /// Value names must match the PopupHandler method names that DisplayError invokes.
    /// </summary>
    public enum ErrorType
    {
        None,
        Authentication,
        GameList,
        ResourceList,
        Resource
    }
}
