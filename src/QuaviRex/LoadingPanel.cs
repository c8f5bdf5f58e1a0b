using UnityEngine;
using UnityEngine.UI;


namespace QuaviRex
{
    /// <summary>
    /// Holds the text shown by the loading overlay.
    /// </summary>
    public class LoadingPanel : MonoBehaviour
    {
        public Text message;

        public void Init(string message)
        {
            this.message.text = message;
        }
    }
}
