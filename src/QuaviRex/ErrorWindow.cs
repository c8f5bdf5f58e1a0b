/*
 * Shows an error message in a DoozyUI element; on close, a fatal error loads the scene one build
 * index earlier, while a non-fatal one only removes the window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace QuaviRex
{
    public class ErrorWindow : MonoBehaviour
    {
        public DoozyUI.UIElement element;

        public Text errorText;

        public Button errorButton;
        public Text errorButtonText;

        bool isFatal;


        public void Init(string message, bool isFatal = false)
        {
            errorText.text = message;
            this.isFatal = isFatal;
        }

        public void Button_OnClick()
        {
            element.Hide(false);
        }


        public void CloseError()
        {
            if (isFatal)
            {
                // Example: an error raised in the scene at build index 3 returns to index 2.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

}
