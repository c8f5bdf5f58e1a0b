/*
 * Drives a forgot-username or forgot-password panel that replaces the login form while it is open.
 * Start relabels the shared prefab according to isForgotUsername, which the creator sets right
 * after Instantiate and before Start runs. Cancelling or submitting hides the panel and shows the
 * login form again through LoginController.SetVisible.
 */
using UnityEngine;
using UnityEngine.UI;


namespace QuaviRex
{
    public class ForgotInfo : MonoBehaviour
    {
        public DoozyUI.UIElement element;

        public Text title;
        public Text firstLabel;
        public Text secondLabel;

        public InputField firstField;
        public InputField secondField;

        public Text buttonLabel;

        public bool isForgotUsername = true;


        private void Start()
        {
            // SetVisible is a static delegate assigned in LoginController.Start, so a
            // LoginController must have started before this panel does.
            LoginController.SetVisible(false);

            if (isForgotUsername == true)
            {
                title.text = "Forgot Username";
                firstLabel.text = "Email";
                secondLabel.text = "Password";
                buttonLabel.text = "Send Username";
            }
            else
            {
                title.text = "Forgot Password";
                firstLabel.text = "Username";
                secondLabel.text = "Email";
                buttonLabel.text = "Generate Password";
            }
        }


        public void Cancel_OnClick()
        {
            element.Hide(false);
            LoginController.SetVisible(true);
        }

        public void Close()
        {
            Destroy(gameObject);
        }

        public void Button_OnClick()
        {
            // Both branches only close the panel; no request is sent.
            if(isForgotUsername)
            {
                // Send username
                // Hardcoded to close after clicking
                // Don't do post 
                Cancel_OnClick();
            }
            else
            {
                // Send reset password
                // Hardcoded to close after clicking
                // Don't do post 
                Cancel_OnClick();
            }
        }

    }

}
