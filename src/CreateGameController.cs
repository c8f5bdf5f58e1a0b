/*
 * Form for creating a game or editing one: title, language, instructions, grade and subject, an
 * icon and a recorded clip. EditGame fills it from a SearchGameData and turns off create mode.
 * SaveGame validates the form, encodes icon and audio as base64, and sends a create or edit
 * request. ApiCallback resends on token failure, shows errors, or hands over to CreateQuestions or
 * EditQuestion or closes the panel. Deactivating the object runs CreateGame through OnDisable, so
 * the form returns to create mode whenever it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using SybeNex.Models;
using SybeNex.Net;

public class CreateGameController : MonoBehaviour
{

    #region Public Fields

    /// <summary>
    /// Takes over after a successful save: CreateQuestions for a new game, EditQuestion when saving
    /// came from EditQuestions.
    /// </summary>
    public CreateQuestionsController CreateQuestion_Controller;

    /// <summary>
    /// Shown by EditGame; OnEnable hides it and shows CreateQuestionButtons.
    /// </summary>
    public GameObject EditQuestionsButtons;
    public GameObject CreateQuestionButtons;

    public UITable TableOfFields;

    public string Title;

    /// <summary>
    /// UI Inputs
    /// </summary>
    #region Inputs

    [Header("Inputs")]
    public UIInput TitleInput;
    /// <summary>
    /// Its first value is compared in SaveGame with both the plain and the localized language
    /// names.
    /// </summary>
    public OpenScrollpicker LanguageScrollpicker;
    public UIInput InstructionInput;
    public GradeSubjectScrollpicker SubjectScrollpicker;
    /// <summary>
    /// No sprite, or one named 'video-place-holder', means an empty icon string is sent.
    /// </summary>
    public UI2DSprite Icon;
    public RecordAudio Audio;

    public string ErrorMessage;
    public TweenAlpha ErrorMessageTween;
    #endregion

    #endregion

    #region Private Fields

    /// <summary>
    /// Set by EditGame and updated locally when an edit is sent; read only while _isCreate is
    /// false.
    /// </summary>
    private SearchGameData _gameData;
    private GameObject _gameCard;
    /// <summary>
    /// Set by EditQuestions so the reply opens question editing instead of closing. Cleared on
    /// error or after use, but kept across a token retry.
    /// </summary>
    private bool _isEditQuestions = false;

    /// <summary>
    /// Shown while no image is chosen; hidden once an icon loads or is picked.
    /// </summary>
    public GameObject TextToHide;

    #endregion

    #region Classes

    #endregion

    #region Boilerplate Functions

    /// <summary>
    /// EditGame sets this false; CreateGame, also run from OnDisable, sets it back to true.
    /// </summary>
    private bool _isCreate = true;

    /// <summary>
    /// A place holder for nothing, used as a callback for don't care events.
    /// </summary>
    public void DoNothing()
    {
        Debug.Log("Nothing");
    }

    #region UGameCore

    /// <summary>
    /// Both overloads have empty bodies, so SaveGame's debug messages print nothing.
    /// </summary>
    void DisplayDebugMessage(string message)
    {
    }

    void DisplayDebugMessage(object message)
    {
    }

    /// <summary>
    /// Saves the game data first. (Workflow.)
    /// </summary>
    public void SaveGameRequest()
    {
        SaveGame();
    }

    /// <summary>
    /// Send information to server
    /// </summary>
    public void SaveGame()
    {
        DisplayDebugMessage("Save-game started");

        GameEvents.ShowSpinner(true);

        // Stays 0 when the picker has no value. Only the local _gameData copy uses it; the request
        // sends the picker's grade and subject values. uint.Parse throws on a value that is not a
        // number.
        uint gradeId = 0;
        if (SubjectScrollpicker.GetValue() != null)
        {
            DisplayDebugMessage(SubjectScrollpicker.GetValue());
            gradeId = uint.Parse(SubjectScrollpicker.GetValue());
        }
        else
        {
            DisplayDebugMessage("subject-scroll-picker failed");
        }

        DisplayDebugMessage("Save-game started step #2");

        // uint.MaxValue marks a language that is neither English nor Spanish; 1 is English and 2
        // is Spanish, by name or by its label in the current language.
        uint languageId = uint.MaxValue;
        if (LanguageScrollpicker.Value0 == "Spanish" || LanguageScrollpicker.Value0 == Localization.Get("lang_spanish"))
        {
            languageId = 2;
        }
        else if (LanguageScrollpicker.Value0 == "English" || LanguageScrollpicker.Value0 == Localization.Get("lang_english"))
        {
            languageId = 1;
        }

        string IconData = string.Empty;
        if (Icon.sprite2D != null && Icon.sprite2D.name != "video-place-holder")
        {
            IconData = Base64Encoder.EncodeTexture(Icon.sprite2D.texture);
        }
        else
        {
            Debug.Log("No image to use");
        }

        // Checked after the pickers are read but before any request; ShowErrorMessage turns off
        // the spinner started above.
        if (string.IsNullOrEmpty(TitleInput.value))
        {
            ShowErrorMessage(Localization.Get("input_needtitle"));
            return;
        }
        else if (string.IsNullOrEmpty(InstructionInput.value))
        {
            ShowErrorMessage(Localization.Get("input_needdescription"));
            return;
        }

        // Quotes not yet escaped are escaped, so a second save leaves them as they are, and runs of
        // whitespace, including line breaks, become one space, e.g. "a\n\n b" turns into "a b".
        // This also updates the visible input.
        InstructionInput.value = Regex.Replace(InstructionInput.value, "(?<!\\\\)\"", "\\\"");
        InstructionInput.value = Regex.Replace(InstructionInput.value, @"\s+", " ");

        // The current recording is encoded and sent on every save, edits included.
        string AudioData = Base64Encoder.EncodeAudioClip(Audio.Recording);

        string gameId = string.Empty;
        if (!_isCreate)
        {
            gameId = _gameData.id.ToString();
        }

        // An edit needs a loaded game and create mode off; otherwise a create request goes out
        // with the app's type and game ids.
        if (_gameData != null && !_isCreate)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(WebKeys.METHOD_NAME, WebValues.METHOD_EDIT_LO);
            dict.Add(WebKeys.TITLE, TitleInput.value);
            dict.Add(WebKeys.DESCRIPTION, InstructionInput.value);
            dict.Add(WebKeys.GRADE_ID, SubjectScrollpicker.GetGradeValue());
            dict.Add(WebKeys.SUBJECT_ID, SubjectScrollpicker.GetSubjectValue());
            dict.Add(WebKeys.GAME_ID, _gameData.id);
            dict.Add(WebKeys.LANGUAGE_ID, languageId.ToString());
            dict.Add(WebKeys.BASE64_ICON, IconData);
            dict.Add(WebKeys.BASE64_AUDIO, AudioData);

            bool checkConnection = WebAPI.Instance.Request(dict, ApiCallback);

            if (checkConnection)
            {
                Debug.Log("Success going up!");
            }
            else
            {
                GameEvents.ShowSpinner(false);
                Debug.Log("no success going up! D:");
            }

            // Updated when the request is sent, not in ApiCallback, so EditQuestion after the
            // reply sees the new values.
            _gameData.title = TitleInput.value;
            _gameData.description = InstructionInput.value;
            _gameData.language = languageId.ToString();
            _gameData.subject.id = gradeId;
        }
        else
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(WebKeys.METHOD_NAME, WebValues.METHOD_CREATE_LO);
            dict.Add(WebKeys.TITLE, TitleInput.value);
            dict.Add(WebKeys.TYPE_ID, Globals.GetAppTypeID());
            dict.Add(WebKeys.DESCRIPTION, InstructionInput.value);
            dict.Add(WebKeys.GRADE_ID, SubjectScrollpicker.GetGradeValue());
            dict.Add(WebKeys.SUBJECT_ID, SubjectScrollpicker.GetSubjectValue());
            dict.Add(WebKeys.GAME_ID, Globals.GetAppID());
            dict.Add(WebKeys.LANGUAGE_ID, languageId.ToString());
            dict.Add(WebKeys.BASE64_ICON, IconData);
            dict.Add(WebKeys.BASE64_AUDIO, AudioData);

            bool checkConnection = WebAPI.Instance.Request(dict, ApiCallback);

            if (checkConnection)
            {
                Debug.Log("Success going up!");
            }
            else
            {
                GameEvents.ShowSpinner(false);
                Debug.Log("no success going up! D:");
            }
        }
    }

    /// <summary>
    /// Handles both create and edit replies. A network error with no body stops with that error,
    /// while one with a body is still parsed. An Error without 'None' that is not a token failure
    /// shows the server's text. A token failure reruns SaveGame.
    /// </summary>
    private IEnumerator ApiCallback(WWW request)
    {
        yield return request;

        if (request == null)
        {
            yield break;
        }
        if (request.error != null)
        {
            Debug.Log(request.error);
            // No reply at all (no connection): the error shows and the form stays as it is.
            if (string.IsNullOrEmpty(request.text))
            {
                _isEditQuestions = false;
                ShowErrorMessage(request.error);
                yield break;
            }
        }

        CreateGameReturnData returnData = new CreateGameReturnData();
        // The FromJson result replaces the instance created on the line above.
        returnData = JsonUtility.FromJson<CreateGameReturnData>(request.text);

        // A refusal shows the server's message and the form stays as it is; a token failure saves
        // again below.
        if (!returnData.Error.Contains("None") && !WebAPI.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log(returnData.Error);
            _isEditQuestions = false;
            ShowErrorMessage(returnData.Error);
            yield break;
        }

        if (WebAPI.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            SaveGame();
            yield break;
        }

        // Every success branch deactivates this object, and its OnDisable resets the form to
        // create mode.
        if (!_isCreate)
        {
            if (_isEditQuestions)
            {
                CreateQuestion_Controller.EditQuestion(_gameData);
                gameObject.SetActive(false);
                GameEvents.ShowSpinner(false);
                _isEditQuestions = false;
            }
            else
            {
                HidePanel();
                GameEvents.ShowSpinner(false);
            }
        }
        else
        {
            // Hiding first resets the form through OnDisable, then questions start for the
            // returned resource id.
            gameObject.SetActive(false);

            CreateQuestion_Controller.CreateQuestions(returnData.resource_id, true);
        }

        GameEvents.LOAssigned();
    }

    /// <summary>
    /// Saves first; the reply then opens question editing for _gameData.
    /// </summary>
    public void EditQuestions()
    {
        _isEditQuestions = true;
        SaveGame();
    }

    /// <summary>
    /// Language '1' selects English and anything else Spanish, matching the ids SaveGame sends.
    /// Grade and subject are given to the picker as override ids.
    /// </summary>
    public void EditGame(SearchGameData data, GameObject gameCard)
    {
        _gameData = data;
        _gameCard = gameCard;

        _isCreate = false;

        TitleInput.value = data.title;
        LanguageScrollpicker.SetValue((data.language == "1") ? "English" : "Spanish", 0);
        InstructionInput.value = data.description;
        SubjectScrollpicker.setGradeOverrideID(data.grade.id.ToString());
        SubjectScrollpicker.setSubjectOverrideID(data.subject.id.ToString());

        // Activating runs OnEnable, which sets the create buttons and title. The edit title and
        // buttons below must stay after this call.
        gameObject.SetActive(true);
        Title = Localization.Get("edit_ebook");

        EditQuestionsButtons.SetActive(true);
        CreateQuestionButtons.SetActive(false);
        TableOfFields.Reposition();

        // The icon downloads only when an image URL exists; TextToHide stays shown until LoadImage
        // succeeds.
        if (!string.IsNullOrEmpty(data.resource_image))
        {
            StartCoroutine(LoadImage(data.resource_image));
        }

        TextToHide.SetActive(true);
    }

    /// <summary>
    /// Empty new-game form with English selected. It also runs from OnDisable. _gameData is kept
    /// but ignored while _isCreate is true.
    /// </summary>
    public void CreateGame()
    {
        Title = Localization.Get("create_ebook");
        _isCreate = true;

        LanguageScrollpicker.SetValue(Localization.Get("lang_english"), 0);
        TitleInput.value = string.Empty;
        InstructionInput.value = string.Empty;

        Icon.sprite2D = null;
        Audio.NewRecording();
        TextToHide.SetActive(true);
    }

    /// <summary>
    /// Frees memory before downloading, then builds a centred sprite from the texture and sizes it.
    /// On failure the previous icon stays.
    /// </summary>
    private IEnumerator LoadImage(string url)
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            Texture2D tex = www.texture;

            Icon.sprite2D = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            ResizeIcon();
            TextToHide.SetActive(false);
        }
        else
        {
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
    }

    /// <summary>
    /// Downloads a clip and hands it to the given recorder; errors are only logged.
    /// </summary>
    private IEnumerator LoadAudioClip(string url, RecordAudio clip)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            clip.SetAudioClip(www.GetAudioClip());
        }
        else
        {
            Debug.Log("We had a problem" + clip + " AUDIO: " + www.text + "|" + www.error);
        }
    }


    /// <summary>
    /// Handler for GraphicsBankEvents.OnImageConfirmed, subscribed only while the object is
    /// enabled.
    /// </summary>
    void ImageSelected(Sprite sprite)
    {
        Icon.sprite2D = sprite;
        ResizeIcon();
        TextToHide.SetActive(false);
    }

    /// <summary>
    /// Pixel-perfect with a free aspect gives the image's own size. The aspect is then locked to a
    /// height of 373, and if that is wider than 850 it is locked to a width of 850. For a 2000×500
    /// image the height lock gives 1492 wide, so it ends 850 wide and about 212 high.
    /// </summary>
    void ResizeIcon()
    {
        Icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        Icon.MakePixelPerfect();
        Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        Icon.height = 373;
        if (Icon.width > 850)
        {
            Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            Icon.width = 850;
        }
    }
    #endregion

    /// <summary>
    /// Each activation selects the create buttons and title; EditGame overrides them after
    /// activating.
    /// </summary>
    void OnEnable()
    {
        GraphicsBankEvents.OnImageConfirmed += ImageSelected;
        Title = Localization.Get("create_ebook");

        EditQuestionsButtons.SetActive(false);
        CreateQuestionButtons.SetActive(true);
        TableOfFields.Reposition();
    }

    /// <summary>
    /// Unsubscribes and resets the form, whichever path closed it.
    /// </summary>
    void OnDisable()
    {
        GraphicsBankEvents.OnImageConfirmed -= ImageSelected;
        CreateGame();
    }

    #endregion

    #region UI Functions
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Invoke finds HideErrorMessage by name after 5 seconds; the spinner is turned off too.
    /// </summary>
    private void ShowErrorMessage(string msg)
    {
        ErrorMessage = msg;
        ErrorMessageTween.enabled = true;
        ErrorMessageTween.PlayForward();
        Invoke("HideErrorMessage", 5);
        GameEvents.ShowSpinner(false);
    }

    private void HideErrorMessage()
    {
        ErrorMessageTween.PlayReverse();
    }
    #endregion

    #region Logic/Model Functions

    #endregion

    #region Network Methods & Callbacks
    #endregion

    #region Private Methods
    #endregion

    #region Public Methods
    #endregion
}
