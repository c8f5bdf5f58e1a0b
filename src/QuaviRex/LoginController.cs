/*
 * Runs the login screen and the loading chain that follows it. A stored refresh token, or a
 * submitted username and password, goes to WebAPI. On success the username is saved and the form
 * and background are hidden; then resource details are requested and every referenced image and
 * sound is loaded one after another behind the loading panel. Each failure stops loading and shows
 * a fatal error through PopupHandler, which counts StartLoading and StopLoading calls, so they are
 * kept in pairs. Start also publishes this instance's show/hide method through the static
 * SetVisible delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;


namespace QuaviRex
{
    public class LoginController : MonoBehaviour
    {
        public DoozyUI.UIElement element;

        public InputField username;
        public InputField password;

        /// <summary>
        /// Static so ForgotInfo can toggle this form without a reference; it stays null until Start
        /// runs.
        /// </summary>
        public static Action<bool> SetVisible;

        public GameObject forgotPanelPrefab;

        public GameObject background;

        /// <summary>
        /// These flags let LoadAssets skip sound downloads at the resource, question or answer
        /// level; images are loaded whenever a URL is present.
        /// </summary>
        public bool resourceHasSound = true;
        public bool questionsHaveSound = true;
        public bool answersHaveSound = true;


        void DoSetVisible(bool state)
        {
            if (state)
            {
                element.Show(false);
            }
            else
            {
                element.Hide(false);
            }
        }


        private void Start()
        {
            SetVisible = DoSetVisible;

            // A non-empty saved refresh token logs in without the form. Login_OnError deletes the
            // token, so a failed refresh is not retried on the next start.
            if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("REFRESH_TOKEN")))
            {
                Refresh();
            }

            if (PlayerPrefs.HasKey("Username"))
            {
                username.text = PlayerPrefs.GetString("Username");
            }
        }


        public void AutoSelect()
        {
        }

        private void Update()
        {
            // Return submits whatever is typed, and Escape reloads the scene, which discards it.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Login();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SceneController.HardReset();
            }
        }


        // Refresh token
        void Refresh()
        {
            PopupHandler.Instance.StartLoading("Connecting to server...");
            WebAPI.Instance.RefreshToken(Login_OnComplete, Login_OnError);
        }



        // Login


        public void Login()
        {
            string message = "Login error: Invalid username and/or password.";

            // Empty fields are rejected locally with an Authentication error, which PopupHandler
            // shows as fatal, without contacting the server.
            if (string.IsNullOrEmpty(username.text))
            {
                message = "Error: Username field is empty.";
                PopupHandler.Instance.DisplayError(ErrorType.Authentication, message);
                return;
            }

            if (string.IsNullOrEmpty(password.text))
            {
                message = "Error: Password field is empty.";
                PopupHandler.Instance.DisplayError(ErrorType.Authentication, message);
                return;
            }

            PopupHandler.Instance.StartLoading("Connecting to server...");
            // The refresh path and this path share the same completion and error callbacks.
            WebAPI.Instance.Login(username.text, password.text, Login_OnComplete, Login_OnError);
        }

        void Login_OnComplete(WWW www)
        {
            // Save username
            PlayerPrefs.SetString("Username", username.text);

            // Hide login UI
            element.Hide(false);

            PopupHandler.Instance.StopLoading();

            // Hide background
            background.SetActive(false);

            // Login's loading step was stopped just above, so the counter is back at zero before
            // GetResourceDetails opens its own.
            GetResourceDetails();
        }

        void Login_OnError(WWW www)
        {
            Debug.LogError("WWW Error: " + www.error);
            Debug.LogError(www.text);
            PopupHandler.Instance.StopLoading();

            ObscuredPrefs.DeleteKey("REFRESH_TOKEN");

            // How the message is chosen: an empty response body keeps the timeout text. A body
            // with a password typed means the credentials were rejected. A body after a token
            // refresh with an empty password field also keeps the timeout text.
            string message = "Server error: Connection timed out.";

            // Server time out
            if (string.IsNullOrEmpty(www.text))
            {
                message = "Server error: Connection timed out.";
            }
            // Invalid username and / or password
            else if (!string.IsNullOrEmpty(password.text))
            {
                message = "Login error: Invalid username and / or password.";
            }
            
            PopupHandler.Instance.DisplayError(ErrorType.Authentication, message);
        }


        void GetGames()
        {
            PopupHandler.Instance.StartLoading("Getting game list...");
            WebAPI.Instance.GetGames(GetGames_OnComplete, GetGames_OnError);
        }

        void GetGames_OnComplete(GameList gameList)
        {
            // gameID is used as a list index, so it must be within the range of gameInfoList.
            string gameName = gameList.gameInfoList[WebAPI.Instance.gameID].name;
            Debug.Log("<color=green>REQUESTING RESOURCES OF GAME " + gameName + "</color>");
            PopupHandler.Instance.StopLoading();
            GetResourceDetails();
        }

        void GetGames_OnError(WWW www)
        {
            Debug.LogError("WWW Error: " + www.error);
            Debug.LogError(www.text);
            PopupHandler.Instance.StopLoading();

            string message = "Error: Could not retrieve game list.";
            PopupHandler.Instance.DisplayError(ErrorType.GameList, message);
        }


        void GetResources()
        {
            Debug.Log("<color=green>Requesting my resources of game " + WebAPI.Instance.gameName + "</color>");
            PopupHandler.Instance.StartLoading("Getting resources...");
            ResourceFilter filter = new ResourceFilter();
            filter.app_name = WebAPI.Instance.gameName;
            // bool.ToString yields "True", which is the string sent as my_games.
            filter.my_games = true.ToString();
            WebAPI.Instance.GetResources(filter, GetResources_OnComplete, GetResources_OnError);
        }

        void GetResources_OnComplete(ResourceList resourceList)
        {
            PopupHandler.Instance.StopLoading();
            GetResourceDetails();
        }

        void GetResources_OnError(WWW www)
        {
            Debug.LogError("WWW Error: " + www.error);
            Debug.LogError(www.text);
            PopupHandler.Instance.StopLoading();

            string message = "Error: Could not retrieve resources.";
            PopupHandler.Instance.DisplayError(ErrorType.ResourceList, message);
        }


        void GetResourceDetails()
        {
            Debug.Log("<color=green>Requesting resource details</color>");
            PopupHandler.Instance.StartLoading("Loading game data...");
            // On success the loading step is closed and asset loading reads
            // WebAPI.Instance.resourceInfo instead of the callback argument, so WebAPI must have
            // stored the result before invoking the callback.
            WebAPI.Instance.GetResourceDetails(
                delegate (ResourceInfo resourceInfo)
                {
                    Debug.Log(resourceInfo.ToString());
                    PopupHandler.Instance.StopLoading();
                    StartCoroutine(LoadAssets(WebAPI.Instance.resourceInfo));
                },
                GetResourceDetails_OnError);
        }

        void GetResourceDetails_OnError(WWW www)
        {
            Debug.LogError("WWW Error: " + www.error);
            Debug.LogError(www.text);
            PopupHandler.Instance.StopLoading();

            string message = "Error: Could not retrieve game data.";
            PopupHandler.Instance.DisplayError(ErrorType.Resource, message);
        }

        /// <summary>
        /// Assets load strictly one at a time, because each nested coroutine must finish before the
        /// next one starts, and the loading panel stays up until the last one is done. The order is
        /// the resource image and sound, then for each question its image, its sound and each
        /// answer's icon and sound. Empty URLs are skipped, and the sound flags can skip sounds.
        /// </summary>
        IEnumerator LoadAssets(ResourceInfo resource)
        {
            PopupHandler.Instance.StartLoading("Loading game assets...");

            if (!string.IsNullOrEmpty(resource.resource_image))
            {
                yield return StartCoroutine(resource.resource_image.LoadSpriteFromURL());
            }

            if (resourceHasSound && !string.IsNullOrEmpty(resource.sound))
            {
                yield return StartCoroutine(resource.sound.LoadSoundClipFromURL());
            }


            foreach (Questions question in resource.questions)
            {
                if (!string.IsNullOrEmpty(question.question_image))
                {
                    yield return StartCoroutine(question.question_image.LoadSpriteFromURL());
                }

                if (questionsHaveSound && !string.IsNullOrEmpty(question.question_sound))
                {
                    yield return StartCoroutine(question.question_sound.LoadSoundClipFromURL());
                }
                
                foreach (Answers answer in question.answer)
                {
                    if (!string.IsNullOrEmpty(answer.icon))
                    {
                        yield return StartCoroutine(answer.icon.LoadSpriteFromURL());
                    }

                    if (answersHaveSound && !string.IsNullOrEmpty(answer.sound))
                    {
                        yield return StartCoroutine(answer.sound.LoadSoundClipFromURL());
                    }
                }
            }

            PopupHandler.Instance.StopLoading();
        }
        


        // Forget Username / Forgot Password


        public void ForgotUsername_OnClick()
        {
            // isForgotUsername is set before the panel's Start runs, so Start sees the chosen
            // mode.
            GameObject go = Instantiate(forgotPanelPrefab, transform);
            ForgotInfo forgotInfo = go.GetComponent<ForgotInfo>();
            forgotInfo.isForgotUsername = true;
        }

        public void ForgotPassword_OnClick()
        {
            GameObject go = Instantiate(forgotPanelPrefab, transform);
            ForgotInfo forgotInfo = go.GetComponent<ForgotInfo>();
            forgotInfo.isForgotUsername = false;
        }
    }
}
