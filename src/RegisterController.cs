/*
 * Drives one form that either creates an account or edits the signed-in user's profile. Awake sets
 * the register captions, and Edit switches the form to edit mode, pre-filled from
 * InformationController's LoginData and laid out by access type. Register checks the inputs and
 * sends a register or send-user-info request whose reply goes to RegisterCallback. For a new
 * account that callback chains Login, OnAPILogin, OnGetUserInfo and CorrectLogin, which ends by
 * loading the game list scene. For an edit it updates the shared profile and hands the reply to
 * ApiCallback, which reads the avatar URL and goes back. The icon sent comes from the download in
 * Edit or from a graphics bank pick.
 */
using SybeNex;
using SybeNex.Events;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

//Responsible for adding new users to the API
public class RegisterController : MonoBehaviour
{
    /// <summary>
    /// Caption text: Awake sets the register wording, and Edit replaces it with the save and
    /// profile wording.
    /// </summary>
    public string Title;
    public string Action;

    [Header("Inputs")]
    public RegisterGroupScrollpicker Role_Input;
    public UIInput FirstName_Input;
    public UIInput LastName_Input;
    public UIInput Username_Input;
    public UIInput Password_Input;
    public UIInput Email_Input;
    public GameObject GraphicsBank_Button;
    public UI2DSprite Icon;

    [Header("Other")]
    public GameObject Avatar;
    /// <summary>
    /// Holds the text most recently passed to ShowErrorMessage.
    /// </summary>
    public string ErrorMessage;
    public TweenAlpha ErrorMessageTween;
    public UITable FormGrid;
    public UIScrollView Scrollview;
    public UIToggle Over18_Toggle;

    /// <summary>
    /// Set only by Edit and never cleared. It picks the edit branches in Register and
    /// RegisterCallback.
    /// </summary>
    private bool _isEdit = false;

    private void Awake()
    {
        Title = Localization.Get("prefab_register_registertitle");
        Action = Localization.Get("prefab_register_register");
    }

    /// <summary>
    /// Turns on edit mode, shows the graphics bank button and hides the password field. It then
    /// fills the inputs from LoginData and the stored username, using the "student" access value to
    /// choose the layout.
    /// </summary>
    public void Edit()
    {
        _isEdit = true;
        GraphicsBank_Button.SetActive(true);
        Debug.Log("fun time at the studio");
        Password_Input.enabled = false;
        Password_Input.gameObject.SetActive(false);
        Action = Localization.Get("gamelist_createquest_editsave");
        Title = Localization.Get("gamelist_settings_teacherprofile");
        UserInfo info = Midelio.Singleton<InformationController>.Instance.LoginData;
        string accessType = Midelio.Singleton<InformationController>.Instance.access;

        // Drops the username's input validation before the stored username is written into the
        // field.
        Username_Input.validation = UIInput.Validation.None;

        // A non-student form keeps the e-mail field and the avatar. Role and over-18 are hidden,
        // and removing the username's collider stops the field from taking clicks.
        if (accessType != "student")
        {
            Email_Input.value = info.email;
            FirstName_Input.value = info.first_name;
            LastName_Input.value = info.last_name;
            Username_Input.value = Globals.GetUsername();

            //We have to check if the user has an URL and if they have one then we have to load the image in. If they don't it won't load.
            if (!string.IsNullOrEmpty(info.avatar))
            {
                StartCoroutine(LoadImage(info.avatar));
            }

            Role_Input.gameObject.SetActive(false);
            Over18_Toggle.gameObject.SetActive(false);
            Username_Input.GetComponent<BoxCollider>().enabled = false;
            FormGrid.Reposition();
        }
        else
        {
            // A student form shows only the names and the locked username. Scrolling is turned
            // off, and the grid is moved to a fixed height of 260 before repositioning.
            Email_Input.gameObject.SetActive(false);
            FirstName_Input.gameObject.SetActive(true);
            LastName_Input.gameObject.SetActive(true);
            FirstName_Input.value = info.first_name;
            LastName_Input.value = info.last_name;
            Role_Input.gameObject.SetActive(false);
            Avatar.SetActive(false);
            Username_Input.value = Globals.GetUsername();
            Username_Input.GetComponent<BoxCollider>().enabled = false;
            Scrollview.enabled = false;
            Over18_Toggle.gameObject.SetActive(false);
            FormGrid.transform.localPosition = new Vector3(0.0f, 260.0f, 0.0f);
            FormGrid.Reposition();
        }
    }

    /// <summary>
    /// Same download as the list row's avatar, but the request is disposed once the sprite is built
    /// or the error logged.
    /// </summary>
    IEnumerator LoadImage(string url)
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        WWW www = new WWW(url);

        yield return www;
        if (www.isDone && www.error == null)
        {
            Texture2D avatar = www.texture;
            Icon.sprite2D = UnityEngine.Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));
        }
        else
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        www.Dispose();
    }

    /// <summary>
    /// Shows the spinner first. Every early return below goes through ShowErrorMessage, which hides
    /// the spinner again.
    /// </summary>
    public void Register()
    {
        GameEvents.ShowSpinner(true);
        // The icon is sent as an empty string unless a sprite is set and it isn't named
        // "kidsIcon". In that case its texture is Base64-encoded.
        string icon = string.Empty;
        if (Icon.sprite2D != null && Icon.sprite2D.name != "kidsIcon")
            icon = Base64Encoder.EncodeTexture(Icon.sprite2D.texture);

        // Only a new account needs the over-18 toggle; Edit hides it, so edits skip this check.
        if (!_isEdit && !Over18_Toggle.value)
        {
            ShowErrorMessage(Localization.Get("over18_error"));
            return;
        }

        string validationMissingCredentials = string.Empty;

        Debug.Log("Is edit = " + _isEdit);
        if (!_isEdit)
        {
            // Required fields are checked in a fixed order, and only the first missing one is
            // reported, e.g. an empty username and password shows just the username message.
            if (string.IsNullOrEmpty(Username_Input.value))
            {
                ShowErrorMessage(Localization.Get("input_needusername"));
                return;
            }

            if (string.IsNullOrEmpty(Password_Input.value))
            {
                ShowErrorMessage(Localization.Get("input_needpassword"));
                return;
            }

            if (string.IsNullOrEmpty(Email_Input.value))
            {
                ShowErrorMessage(Localization.Get("input_needemail"));
                return;
            }

            if (string.IsNullOrEmpty(FirstName_Input.value))
            {
                ShowErrorMessage(Localization.Get("input_needfirstname"));
                return;
            }

            if (string.IsNullOrEmpty(LastName_Input.value))
            {
                ShowErrorMessage(Localization.Get("input_needlastname"));
                return;
            }

            // A selected role value of 0 counts as no role chosen.
            if (Role_Input.GetSelectedValue() == 0)
            {
                ShowErrorMessage("Invalid role!");
                return;
            }


            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_REGISTER);
            parameters.Add(WebKeys.USERNAME, Username_Input.value);
            parameters.Add(WebKeys.PASSWORD, Password_Input.value);
            parameters.Add(WebKeys.NAME_FIRST, FirstName_Input.value);
            parameters.Add(WebKeys.NAME_LAST, LastName_Input.value);
            parameters.Add(WebKeys.EMAIL, Email_Input.value);
            parameters.Add(WebKeys.GROUP_ID, Role_Input.GetSelectedValue());
            parameters.Add(WebKeys.BASE64_ICON, icon);
            // Request reports whether the call was sent. On false the spinner is hidden here; on
            // true it stays up until RegisterCallback or a later step hides it.
            bool successfulSend = WebAPI.Instance.Request(parameters, RegisterCallback);

            if (!successfulSend)
            {
                Debug.Log("We didn't make it! Register failed!");
                GameEvents.ShowSpinner(false);
            }
            else
                Debug.Log("We made it! Register going in!");



        }
        else
        {
            // Editing sends the same send-user-info method for both access types, but with
            // different fields.
            string accessType = Midelio.Singleton<InformationController>.Instance.access;

            if (accessType != "student")
            {
                // A non-student edit needs first name, last name and e-mail. A missing one is only
                // recorded here and reported after the branch.
                if (string.IsNullOrEmpty(FirstName_Input.value) || string.IsNullOrEmpty(LastName_Input.value) ||
                    string.IsNullOrEmpty(Email_Input.value))
                {
                    validationMissingCredentials = Localization.Get("validation_credentials");
                }
                else
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_USER_INFO);
                    parameters.Add(WebKeys.USERNAME, Username_Input.value);
                    // The password field is hidden in edit mode, yet its current value is still
                    // added to the request.
                    parameters.Add(WebKeys.PASSWORD, Password_Input.value);
                    parameters.Add(WebKeys.NAME_FIRST, FirstName_Input.value);
                    parameters.Add(WebKeys.NAME_LAST, LastName_Input.value);
                    parameters.Add(WebKeys.EMAIL, Email_Input.value);
                    parameters.Add(WebKeys.GROUP_ID, Role_Input.GetSelectedValue());
                    parameters.Add(WebKeys.BASE64_ICON, icon);
                    Debug.Log("Sending inital request,  see you on the call back side");
                    bool successfulSend = WebAPI.Instance.Request(parameters, RegisterCallback);

                    if (!successfulSend)
                    {
                        Debug.Log("We didn't make it! Register failed!");
                        GameEvents.ShowSpinner(false);
                    }
                    else
                        Debug.Log("We made it! Register going in!");
                }
            }
            else
            {
                // A student edit sends only the two names. Username, e-mail, group and icon are
                // left out.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_USER_INFO);
                parameters.Add(WebKeys.NAME_FIRST, FirstName_Input.value);
                parameters.Add(WebKeys.NAME_LAST, LastName_Input.value);
                Debug.Log("Sending inital request,  see you on the call back side");
                bool successfulSend = WebAPI.Instance.Request(parameters, RegisterCallback);

                if (!successfulSend)
                {
                    Debug.Log("We didn't make it! Register failed!");
                    GameEvents.ShowSpinner(false);
                }
                else
                    Debug.Log("We made it! Register going in!");
            }
        }

        // Only the non-student edit check fills this message.
        if (!string.IsNullOrEmpty(validationMissingCredentials))
        {
            ShowErrorMessage(validationMissingCredentials);
            GameEvents.ShowSpinner(false);
        }
    }

    /// <summary>
    /// Shows msg by fading the tween in and hides the spinner. The fade-out is scheduled by method
    /// name after 5 seconds, so renaming HideErrorMessage breaks that Invoke without a compile
    /// error.
    /// </summary>
    void ShowErrorMessage(string msg)
    {
        ErrorMessage = msg;
        ErrorMessageTween.enabled = true;
        ErrorMessageTween.PlayForward();
        Invoke("HideErrorMessage", 5.0f);
        GameEvents.ShowSpinner(false);
    }

    void HideErrorMessage()
    {
        ErrorMessageTween.PlayReverse();
    }

    /// <summary>
    /// Replaces the first month abbreviation found, using the English or Spanish names for
    /// Localization.language. Every occurrence of that abbreviation becomes its two-digit number,
    /// e.g. under Spanish "Abr" becomes "04". Any other language, or no match, returns an empty
    /// string rather than the input.
    /// </summary>
    public string ReplaceMonthForNumber(string date)
    {
        if (string.IsNullOrEmpty(date))
            return string.Empty;
        if (Localization.language == "English")
        {
            if (date.Contains("Jan"))
                return date.Replace("Jan", "01");
            if (date.Contains("Feb"))
                return date.Replace("Feb", "02");
            if (date.Contains("Mar"))
                return date.Replace("Mar", "03");
            if (date.Contains("Apr"))
                return date.Replace("Apr", "04");
            if (date.Contains("May"))
                return date.Replace("May", "05");
            if (date.Contains("Jun"))
                return date.Replace("Jun", "06");
            if (date.Contains("Jul"))
                return date.Replace("Jul", "07");
            if (date.Contains("Aug"))
                return date.Replace("Aug", "08");
            if (date.Contains("Sep"))
                return date.Replace("Sep", "09");
            if (date.Contains("Oct"))
                return date.Replace("Oct", "10");
            if (date.Contains("Nov"))
                return date.Replace("Nov", "11");
            if (date.Contains("Dec"))
                return date.Replace("Dec", "12");
        }
        else if (Localization.language == "Spanish")
        {
            if (date.Contains("Ene"))
                return date.Replace("Ene", "01");
            if (date.Contains("Feb"))
                return date.Replace("Feb", "02");
            if (date.Contains("Mar"))
                return date.Replace("Mar", "03");
            if (date.Contains("Abr"))
                return date.Replace("Abr", "04");
            if (date.Contains("May"))
                return date.Replace("May", "05");
            if (date.Contains("Jun"))
                return date.Replace("Jun", "06");
            if (date.Contains("Jul"))
                return date.Replace("Jul", "07");
            if (date.Contains("Ago"))
                return date.Replace("Ago", "08");
            if (date.Contains("Sep"))
                return date.Replace("Sep", "09");
            if (date.Contains("Oct"))
                return date.Replace("Oct", "10");
            if (date.Contains("Nov"))
                return date.Replace("Nov", "11");
            if (date.Contains("Dic"))
                return date.Replace("Dic", "12");
        }

        return string.Empty;
    }

    /// <summary>
    /// Only exact two-digit strings match, so "1" returns empty while "01" gives "Jan". The result
    /// is always the English abbreviation, whatever the language.
    /// </summary>
    public string ReplaceNumberForMonth(string numb)
    {
        if (string.IsNullOrEmpty(numb))
            return string.Empty;
        if (numb == "01")
            return "Jan";
        if (numb == "02")
            return "Feb";
        if (numb == "03")
            return "Mar";
        if (numb == "04")
            return "Apr";
        if (numb == "05")
            return "May";
        if (numb == "06")
            return "Jun";
        if (numb == "07")
            return "Jul";
        if (numb == "08")
            return "Aug";
        if (numb == "09")
            return "Sep";
        if (numb == "10")
            return "Oct";
        if (numb == "11")
            return "Nov";
        if (numb == "12")
            return "Dec";
        return string.Empty;

    }

    /// <summary>
    /// Receives the reply RegisterCallback already waited on. With no error it copies a non-empty
    /// avatar_url into Globals and LoginData and raises AvatarUrlUpdated. It then goes back whether
    /// or not a URL came back; an error only shows the message.
    /// </summary>
    IEnumerator ApiCallback(WWW request)
    {
        yield return request;

        if (request == null)
            yield break;

        if (request.error == null)
        {
            //This data is that of the avatar URL that we just uploaded.
            EditProfileData avatarURLData = JsonUtility.FromJson<EditProfileData>(request.text);
            if (!string.IsNullOrEmpty(avatarURLData.avatar_url))
            {
                Debug.Log("Got this url:" + avatarURLData.avatar_url);
                Globals.SetAvatarUrl(avatarURLData.avatar_url);
                Midelio.Singleton<InformationController>.Instance.LoginData.avatar = avatarURLData.avatar_url;
                GameEvents.AvatarUrlUpdated(avatarURLData.avatar_url);
            }
            else
                Debug.Log("Url is empty!");

            Midelio.BFEventsGameFlow.Back();
        }
        else
            ShowErrorMessage(request.error);
        GameEvents.ShowSpinner(false);

    }

    /// <summary>
    /// Handles the register or edit reply. Duplicate checks come first and read the body text
    /// whatever the error state. The transport error and then the first entry of a JSON errors
    /// array follow, each stopping the chain.
    /// </summary>
    IEnumerator RegisterCallback(WWW response)
    {
        Debug.Log("Registercallback side.. now waiting for it to complete");
        yield return response;
        Debug.Log("Registercallback side.. response is finished");

        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }


        // Both phrases must appear in the body, e.g. "This field already exists" with "username"
        // gives the username-taken message. The username test runs before the e-mail test, so a
        // body naming both fields shows only the username one.
        if (response.text.Contains("This field already exists") && response.text.Contains("username"))
        {
            ShowErrorMessage(Localization.Get("error_username_taken"));
            GameEvents.ShowSpinner(false);
            yield break;
        }

        if (response.text.Contains("This field already exists") && response.text.Contains("email"))
        {
            ShowErrorMessage(Localization.Get("error_email_taken"));
            GameEvents.ShowSpinner(false);
            yield break;
        }

        if (!string.IsNullOrEmpty(response.error))
        {
            ShowErrorMessage(response.error);
            GameEvents.ShowSpinner(false);
            yield break;
        }

        // A fresh UserInfo is filled from the reply only to read its errors array.
        UserInfo info = new UserInfo();
        JsonUtility.FromJsonOverwrite(response.text, info);

        if (info.errors != null && info.errors.Length > 0)
        {
            ShowErrorMessage(info.errors[0]);
            GameEvents.ShowSpinner(false);
            yield break;
        }

        // Stores the typed credentials where the next start's auto-login reads them; after an edit
        // the hidden password field is empty, so the stored pair stays as it was.
        Globals.SetUserCredentials(Username_Input.value, Password_Input.value);


        //If it's a new account
        if (!_isEdit)
        {
            // Logs the new account in with the same typed username and password.
            Login();

        }
        else
        {
            // Only an accepted edit reaches the shared profile; a student's form has no e-mail.
            UserInfo login = Midelio.Singleton<InformationController>.Instance.LoginData;
            login.first_name = FirstName_Input.value;
            login.last_name = LastName_Input.value;
            if (Midelio.Singleton<InformationController>.Instance.access != "student")
                login.email = Email_Input.value;
            // The shared profile is updated before the avatar reply is read, so the names stand
            // even if ApiCallback then reports an error.
            StartCoroutine(ApiCallback(response));
        }
    }

    /// <summary>
    /// Hides the spinner and destroys this form's game object.
    /// </summary>
    void FinishEditUser()
    {
        GameEvents.ShowSpinner(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Continues the new-account chain. The reply goes to OnAPILogin.
    /// </summary>
    void Login()
    {
        Debug.Log("Sending login!");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_LOGIN);
        parameters.Add(WebKeys.USERNAME, Username_Input.value);
        parameters.Add(WebKeys.PASSWORD, Password_Input.value);

        WebAPI.Instance.Request(parameters, OnAPILogin);
    }

    /// <summary>
    /// Every failure on the way to a token hides the spinner and deletes the stored user info
    /// through ValleRa.
    /// </summary>
    IEnumerator OnAPILogin(WWW response)
    {
        yield return response;
        Debug.Log("REceived login!");
        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            ValleRa.Instance.DeleteUserInfo();
            yield break;
        }

        if (!string.IsNullOrEmpty(response.error))
        {
            GameEvents.ShowSpinner(false);
            ValleRa.Instance.DeleteUserInfo();
            yield break;
        }

        #region IMPORTANT - Validate Response
        OAuth jwtInfo = new OAuth();
        JsonUtility.FromJsonOverwrite(response.text, jwtInfo);
        // The parsed OAuth is installed on WebAPI before the token is checked, so even a reply
        // without a token replaces it.
        WebAPI.Instance.OAuth = jwtInfo;


        // A reply without a token fails like the others: the spinner is hidden and the user info
        // cleared.
        if (string.IsNullOrEmpty(jwtInfo.access_token))
        {
            GameEvents.ShowSpinner(false);
            ValleRa.Instance.DeleteUserInfo();
            yield break;
        }


        // Both tokens are stored and authentication is announced before the user-info request.
        // That request can then use the new token.
        ValleRa.Instance.UpdateAccessToken(jwtInfo.access_token);
        ValleRa.Instance.UpdateRefreshToken(jwtInfo.refresh_token);

        SybeNex.Events.Net.SuccessfulAuthentication();
        #endregion

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_USERINFO);
        // A user-info request that fails to send ends the chain the same way as a failed login.
        bool successfulSend = WebAPI.Instance.Request(parameters, OnGetUserInfo);

        if (!successfulSend)
        {
            GameEvents.ShowSpinner(false);
            ValleRa.Instance.DeleteUserInfo();
        }
    }

    /// <summary>
    /// Waits for the user-info reply, applies the same null and error handling as OnAPILogin, and
    /// passes the parsed UserInfo to CorrectLogin.
    /// </summary>
    IEnumerator OnGetUserInfo(WWW response)
    {
        yield return response;

        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            ValleRa.Instance.DeleteUserInfo();
            yield break;
        }

        if (!string.IsNullOrEmpty(response.error))
        {
            GameEvents.ShowSpinner(false);
            ValleRa.Instance.DeleteUserInfo();
            yield break;
        }
        UserInfo responseData = new UserInfo();
        JsonUtility.FromJsonOverwrite(response.text, responseData);

        CorrectLogin(responseData);
    }

    /// <summary>
    /// Copies the user's id, group, name and avatar into InformationController, Globals and
    /// ValleRa. The game list scene is loaded only after all of that is set.
    /// </summary>
    void CorrectLogin(UserInfo data)
    {
        Midelio.Singleton<InformationController>.Instance.access = data.group;
        Midelio.Singleton<InformationController>.Instance.first_name = data.first_name;
        Globals.SetUserID(data.id);
        Globals.SetAvatarUrl(data.avatar);
        Globals.SetAccess(data.group);
        Midelio.Singleton<InformationController>.Instance.LoginData = data;
        SybeNex.Utility.GeniuSingleton<SybeNex.ValleRa>.Instance.UpdateAvatarURL(data.avatar);
        ValleRa.Instance.UpdateUserGroup(data.group_id, data.group);
        ValleRa.Instance.SetUID(data.id);
        SceneManager.LoadScene("03_Gamelist");

    }

    /// <summary>
    /// Subscribes only while enabled, paired with OnDisable, so a pick from the graphics bank
    /// replaces Icon's sprite. Register then encodes that sprite, unless it is named "kidsIcon".
    /// </summary>
    void OnEnable()
    {
        GraphicsBankEvents.OnImageConfirmed += ImageSelected;
    }

    void OnDisable()
    {
        GraphicsBankEvents.OnImageConfirmed -= ImageSelected;
    }

    void ImageSelected(Sprite sprite)
    {
        Icon.sprite2D = sprite;
    }
}
