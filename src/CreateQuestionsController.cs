/*
 * Drives a panel that adds questions to a game or edits the questions it already has.
 * CreateQuestions and EditQuestion set the mode in _isCreate, reset the form and request the
 * game's info, and OnFetchGameInfo reads the reply. In edit mode the reply's question list fills
 * the form through SetInformation, which rebuilds the answer fields through the add methods. In
 * create mode the reply only sets the next question's order. Save turns the inputs into a create
 * or edit request, ApiCallback handles the reply, and SaveQuestions or SaveAndAddAnother first
 * subscribe a handler to GameEvents.OnLOCreated that unsubscribes itself when it runs.
 */
using UnityEngine;
using System.Collections;

public class CreateQuestionsController : MonoBehaviour
{
    [HideInInspector]
    public string Title;

    public UITable InputTable;
    public UI2DSprite Icon;
    public Sprite EmptyImage;
    public Transform MainScroll;

    /// <summary>
    /// Game the panel works on, set by both entry points and reused by token retries, add-another
    /// and every request built here.
    /// </summary>
    uint _gameId;
    /// <summary>
    /// Chooses which action buttons show, how OnFetchGameInfo treats the reply and whether Save
    /// builds a create or an edit request.
    /// </summary>
    bool _isCreate = false;
    /// <summary>
    /// Questions fetched in edit mode, null until the first edit load returns; EditNext, EditPrev,
    /// DeleteQuestion and the edit branch of Save index it with _questionIndex.
    /// </summary>
    System.Collections.Generic.List<SybeNex.Models.QuestionData> _currentQuestionData = null;

    public string ErrorMessage;
    public TweenAlpha ErrorMessageTween;

    //Level Data
    [Header("Level Inputs")]
    public UIInput Question_Input;
    public UI2DSprite Image;
    public RecordAudio Audio;

    public UIInput CorrectAnswer_Input;

    /// <summary>
    /// Kept by EditQuestion so a token retry and a finished delete can reload the same game.
    /// </summary>
    SybeNex.Models.SearchGameData _data;

    [Header("Edit")]
    public GameObject Edit_Actions;
    public GameObject Edit_CurrentIndex;
    [HideInInspector]
    public string EditStatus;
    /// <summary>
    /// In edit mode this is the position in _currentQuestionData; in create mode it is set to the
    /// count of existing questions, so a game with 3 questions sends ORDER 4.
    /// </summary>
    int _questionIndex;

    [SerializeField] private GameObject answerField;
    [SerializeField] private UITable fieldsTable;
    /// <summary>
    /// Fixed pools of answer fields; field 0 of each stays visible and the add and sub methods show
    /// or hide the rest from the end.
    /// </summary>
    [SerializeField] private GameObject[] correctAnswers;
    [SerializeField] private GameObject[] incorrectAnswers;
    
    [Header("Create")]
    public GameObject Create_Actions;
    /// <summary>
    /// Add compares the size index against this value, so it must not exceed the length of
    /// correctAnswers.
    /// </summary>
    public int correctAnswerAmountToTheMaxOf10;
    public int incorrectAnswerAmountToTheMaxOf10;

    /// <summary>
    /// Number of fields in use and also the slot the next Add fills; it starts at 1 because field 0
    /// is always shown.
    /// </summary>
    private int correctFieldSizeIndex = 1;
    private int incorrectFieldSizeIndex = 1;
    

    //This function adds a correct question field. It checks to see if there is space left to be added.
    public void AddCorrectQuestionField(string newText = null)
    {
        Debug.Log("Add correct question field called");
        //Get the index where the field will be added
        Debug.Log("Correct size index: " + correctFieldSizeIndex + "  Max: " + correctAnswerAmountToTheMaxOf10);
        // With index 1 and a limit of 3, field 1 is shown and filled and the index becomes 2; once
        // it reaches 3, further calls do nothing and their text is dropped.
        if (correctFieldSizeIndex < correctAnswerAmountToTheMaxOf10)
        {
            //Enable the gameobject to be added on the index of the array
            correctAnswers[correctFieldSizeIndex].SetActive(true);
            //Since the field is now enabled, repositioning it.
            correctAnswers[correctFieldSizeIndex].GetComponent<UIInput>().value = newText;

            // Asks the UITable to lay out its children again so the shown field takes its place in
            // the list.
            fieldsTable.repositionNow = true;
            correctFieldSizeIndex++;
        }
    }
    
    //This function subs a correct question field. It checks to see if there is space to sub.
    public void SubCorrectQuestionField()
    {
        Debug.Log("Sub currect question field called");
        Debug.Log("Correct size index: " + correctFieldSizeIndex);
        //Get the index where the field will be added
        correctFieldSizeIndex--;
        // The decrement comes first so the index points at the last shown field: going from 3 to 2
        // clears and hides field 2.
        if (correctFieldSizeIndex > 0)
        {
            UIInput correctAnswer = correctAnswers[correctFieldSizeIndex].GetComponent<UIInput>();
            //Remove the value of the question
            correctAnswer.value = null;
            //Hide again the gameobject
            correctAnswers[correctFieldSizeIndex].SetActive(false);
            //Since the field is now subtracted, repositioning it.
            fieldsTable.repositionNow = true;
        }
        // Going from 1 to 0 clears field 0 but leaves it active and puts the index back to 1, so
        // field 0 is never hidden and the index never stays below 1.
        if (correctFieldSizeIndex <= 0)
        {
            correctFieldSizeIndex = 0;

            UIInput correctAnswer = correctAnswers[correctFieldSizeIndex].GetComponent<UIInput>();
            //Remove the value of the question
            correctAnswer.value = null;

            correctFieldSizeIndex = 1;
        }
    }
    
    //This function adds an incorrect question field. It checks to see if there is space to add.
    public void AddIncorrectQuestionField(string newText = null)
    {
        Debug.Log("Add incorrect question field called");
        //Get the index where the field will be added
        Debug.Log("Incorrect size index: " + incorrectFieldSizeIndex + "  Max: " + incorrectAnswerAmountToTheMaxOf10);
        // Same rule as the correct list: with index 2 and a limit of 2 the text is dropped.
        if (incorrectFieldSizeIndex < incorrectAnswerAmountToTheMaxOf10)
        {
            //Enable the gameobject to be added on the index of the array
            incorrectAnswers[incorrectFieldSizeIndex].SetActive(true);
            //Since the field is now enabled, repositioning it.
            incorrectAnswers[incorrectFieldSizeIndex].GetComponent<UIInput>().value = newText;
            fieldsTable.repositionNow = true;
            incorrectFieldSizeIndex++;
        }
    }
    
    //This function subs an incorrect question field. It checks to see if there is space to sub.
    public void SubIncorrectQuestionField()
    {
        Debug.Log("Sub incorrect question field called");
        Debug.Log("Incorrect size index: " + incorrectFieldSizeIndex);
        //Get the index where the field will be added
        incorrectFieldSizeIndex--;
        // Going from 2 to 1 clears and hides field 1.
        if (incorrectFieldSizeIndex > 0)
        {
            UIInput incorrectAnswer = incorrectAnswers[incorrectFieldSizeIndex].GetComponent<UIInput>();
            //Remove the value of the question
            incorrectAnswer.value = null;
            //Hide again the gameobject
            incorrectAnswers[incorrectFieldSizeIndex].SetActive(false);
            //Since the field is now subtracted, repositioning it.
            fieldsTable.repositionNow = true;
        }
        // Field 0 is only cleared, never hidden, and the index returns to 1.
        if (incorrectFieldSizeIndex <= 0)
        {
            incorrectFieldSizeIndex = 0;

            UIInput incorrectAnswer = incorrectAnswers[incorrectFieldSizeIndex].GetComponent<UIInput>();
            //Remove the value of the question
            incorrectAnswer.value = null;

            incorrectFieldSizeIndex = 1;
        }
    }

    public void CreateQuestions(uint gameId, bool hideSpinner = true) 
    {
        // If a SpringPanel is present, the main scroll springs back to its origin so the form
        // opens at the top.
        if(MainScroll.GetComponent<SpringPanel>() != null)
        {
            MainScroll.GetComponent<SpringPanel>().target = Vector3.zero;
            MainScroll.GetComponent<SpringPanel>().enabled = true;
        }

        Title = Localization.Get("addquestion_title");
        _gameId = gameId;
        _isCreate = true;
        // Must follow the _isCreate assignment because it reads the flag.
        ActivateAppropiateActions();
        Image.sprite2D = EmptyImage;
        Question_Input.value = string.Empty;
        Audio.NewRecording();
        gameObject.SetActive(true);

        // The retry path and OnSavedAndAddAnother pass false, leaving the spinner up until
        // OnFetchGameInfo hides it.
        if(hideSpinner)
            GameEvents.ShowSpinner(false);

        // Game info is fetched in create mode too, so OnFetchGameInfo can set _questionIndex to
        // the number of existing questions.
        System.Collections.Generic.Dictionary<string, object> requestData = new System.Collections.Generic.Dictionary<string, object>();
        requestData.Add(SybeNex.Net.WebKeys.METHOD_NAME, SybeNex.Net.WebValues.METHOD_GET_GAME_INFO);
        requestData.Add(SybeNex.Net.WebKeys.GAME_ID, gameId);

        bool success = SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.Request(requestData, OnFetchGameInfo);
    }

    public void EditQuestion(SybeNex.Models.SearchGameData data) 
    {
        _data = data;

        // Stays shown until OnFetchGameInfo or an error message hides it.
        GameEvents.ShowSpinner(true);

        if(MainScroll.GetComponent<SpringPanel>() != null)
        {
            MainScroll.GetComponent<SpringPanel>().target = Vector3.zero;
            MainScroll.GetComponent<SpringPanel>().enabled = true;
        }

        Title = Localization.Get("editquestion_title");
        // Every edit load starts at the first question, including the reload after a delete.
        _questionIndex = 0;
        _isCreate = false;
        _gameId = data.id;
        

        ActivateAppropiateActions();

        // The form is not cleared here; SetInformation overwrites every field once the reply
        // arrives.
        System.Collections.Generic.Dictionary<string, object> requestData = new System.Collections.Generic.Dictionary<string, object>();
        requestData.Add(SybeNex.Net.WebKeys.METHOD_NAME, SybeNex.Net.WebValues.METHOD_GET_GAME_INFO);
        requestData.Add(SybeNex.Net.WebKeys.GAME_ID, data.id);

        bool success = SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.Request(requestData, OnFetchGameInfo);

        gameObject.SetActive(true);
        InputTable.Reposition();
    }

    void ActivateAppropiateActions() 
    {
        // Create shows its own buttons; edit shows its buttons and the position indicator.
        Create_Actions.SetActive(_isCreate);
        Edit_Actions.SetActive(!_isCreate);
        Edit_CurrentIndex.SetActive(!_isCreate);
        InputTable.Reposition();
    }

    IEnumerator OnFetchGameInfo(WWW response) 
    {
        // Waits until the WWW request has finished before reading it.
        yield return response;

        if(response == null) 
        {
            Debug.LogError("an error has occurred");
            yield break;
        }

        // On a token failure the whole load is repeated in the mode it was made in, the edit load
        // with the cached search data. No retry limit is applied here.
        if(SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            if(_isCreate)
                CreateQuestions(_gameId, false);
            else
                EditQuestion(_data);
            yield break;
        }

        // A load that failed (no connection, a refusal) shows its error instead of reading the reply.
        if(response.error != null)
        {
            ShowErrorMessage(response.error);
            yield break;
        }

        Debug.Log(response.text);
        // The reply text is parsed into GameData; only its questions list is used.
        SybeNex.Models.GameData parentData = JsonUtility.FromJson<SybeNex.Models.GameData>(response.text);
        if(!_isCreate)
        {
            _currentQuestionData = parentData.questions;
            if(_currentQuestionData.Count > 0)
            {
                // _questionIndex is 0 here after EditQuestion, so the first question is shown with
                // status "1/n".
                SetInformation(_currentQuestionData[_questionIndex]);

                UpdateEditStatus(0);
            }
            else
                CreateQuestions(_gameId, false);
        }
        else
            _questionIndex = parentData.questions.Count;
            
        GameEvents.ShowSpinner(false);
    }

    void UpdateEditStatus(int index) 
    {
        // Converts the zero-based index for display: index 0 of 5 questions gives "1/5".
        int humanReadableIndex = index + 1;
        EditStatus = string.Format("{0}/{1}",humanReadableIndex, _currentQuestionData.Count);
    }

    void SetInformation(SybeNex.Models.QuestionData data) 
    {
        // Setting both indices to 0 lets the first answer of each kind fill field 0, which is
        // already active.
        correctFieldSizeIndex = 0;
        incorrectFieldSizeIndex = 0;

        Question_Input.value = data.description;

        // Every field is emptied and all but the first hidden, so no answers from the previously
        // shown question remain.
        for (int i = 0; i < correctAnswers.Length; i++)
        {
            UIInput correctAnswer = correctAnswers[i].GetComponent<UIInput>();
            correctAnswer.value = string.Empty;
            if (i > 0)
                correctAnswers[i].SetActive(false);
        }

        for (int i = 0; i < incorrectAnswers.Length; i++)
        {
            UIInput incorrectAnswer = incorrectAnswers[i].GetComponent<UIInput>();
            incorrectAnswer.value = string.Empty;
            if (i > 0)
                incorrectAnswers[i].SetActive(false);
        }

        // Answers fill the fields in reply order; is_correct must be the string "true", anything
        // else counts as incorrect. For answers A true, B false and C true, correct fields 0 and 1
        // hold A and C and the index ends at 2, while incorrect field 0 holds B and its index ends
        // at 1.
        foreach (SybeNex.Models.AnswerData answer in data.answer)
        {
            Debug.Log(answer.text);

            if(answer.is_correct == "true")
                AddCorrectQuestionField(answer.text);
            else
                AddIncorrectQuestionField(answer.text);

            fieldsTable.repositionNow = true;
        }



        // Image and recording are reset before the optional loads, so a question without media
        // does not show the previous one's.
        Image.sprite2D = EmptyImage;
        Audio.NewRecording();
        
        // Both loads run as coroutines and finish after this method returns.
        if(!string.IsNullOrEmpty(data.question_image))
            StartCoroutine(LoadImage(data.question_image, Image));

        if(!string.IsNullOrEmpty(data.question_sound))
            StartCoroutine(LoadAudioClip(data.question_sound, Audio));
    }

    IEnumerator LoadAudioClip(string url, RecordAudio clip)
    {
        WWW www = new WWW(url);

        yield return www;

        // On failure the recording stays as NewRecording left it and only a log line is written.
        if (www.isDone && www.error == null)
        {
            clip.SetAudioClip(www.GetAudioClip());
        }
        else
        {
            Debug.Log("We had a problem"+ clip+" AUDIO: "+ www.text +"|"+ www.error);
        }
    }

    IEnumerator LoadImage(string url, UI2DSprite Icon) 
    {
        WWW www = new WWW(url);

        yield return www;

        if (www.isDone && www.error == null)
        {
            Texture2D texture = www.texture;

            // The sprite covers the whole texture with a centred pivot.
            Icon.sprite2D = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            ResizeIcon();
        }
        else
        {
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
    }

    private void ResizeIcon() 
    {
        // Free aspect lets MakePixelPerfect set the native size first. Then height is fixed at 373
        // and width follows the ratio, and a width over 850 is capped with height following. A
        // 1000x500 image becomes 746x373; a 2000x500 image gives 1492 wide, which is over 850, so
        // it becomes 850 wide and about 212 high.
        Icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        //do this for the straight
        Icon.MakePixelPerfect();
        //After making the image pixel perfect, keep both axes to keep the ratio       
        Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        //We still need a straight point for reference in height!
        Icon.height = 373;
        if (Icon.width > 850)
        {
            //Since the max was reached on width, keep the horizontal axis.
            Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            //Do the same as we did with the height.
            Icon.width = 850;
        }
    }

    public void HidePanel() 
    {
        // Deactivating triggers OnDisable, which unsubscribes the image event and clears every
        // answer field.
        gameObject.SetActive(false);
    }
//Methods called by buttons in inspector
    public void DeleteQuestion() 
    {
        // Deletes the question at _questionIndex, so it needs an edit load to have filled
        // _currentQuestionData.
        System.Collections.Generic.Dictionary<string, object> requestData = new System.Collections.Generic.Dictionary<string, object>();
        requestData.Add(SybeNex.Net.WebKeys.METHOD_NAME, SybeNex.Net.WebValues.METHOD_DELETE_LO_QUESTION);
        requestData.Add(SybeNex.Net.WebKeys.QUESTION_ID, _currentQuestionData[_questionIndex].id);

        bool success = SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.Request(requestData, DeleteCallback);

        // This method never shows the spinner; it only hides it when the request could not be
        // sent.
        if (success)
            Debug.Log("Success going up!");
        else 
        {
            GameEvents.ShowSpinner(false);
            Debug.Log("no success going up! D:");
        }
    }

    /// <summary>
    /// The handler is subscribed before Save so the completion event is not missed. It unsubscribes
    /// itself once it runs; one left by an earlier save that failed is removed first.
    /// </summary>
    public void SaveQuestions() 
    {
        GameEvents.ShowSpinner(true);
        GameEvents.OnLOCreated -= OnSavedAndAddAnother;
        GameEvents.OnLOCreated -= OnSavedQuestion;
        GameEvents.OnLOCreated += OnSavedQuestion;
        Save();
    }

    void OnSavedQuestion() 
    {
        // Closes the panel once the save completes.
        HidePanel();

        GameEvents.OnLOCreated -= OnSavedQuestion;
    }

    public void SaveAndAddAnother() 
    {
        GameEvents.ShowSpinner(true);
        // Same order as SaveQuestions with the handlers swapped, so only one completion handler is
        // subscribed.
        GameEvents.OnLOCreated -= OnSavedQuestion;
        GameEvents.OnLOCreated -= OnSavedAndAddAnother;
        GameEvents.OnLOCreated += OnSavedAndAddAnother;
        Save();
    }

    void OnSavedAndAddAnother() 
    {
        // Empties the answer fields before reopening in create mode for the same game, and the
        // spinner stays up until the new info arrives.
        ClearAnswers();

        CreateQuestions(_gameId, false);

        GameEvents.OnLOCreated -= OnSavedAndAddAnother;
    }

    public void AddAnother() 
    {
        // Reopens in create mode without saving; CreateQuestions resets only the question text,
        // image and recording, so the answer fields keep their text.
        CreateQuestions(_gameId, true);
    }
//End of methods called by buttons in inspector
    bool Save() 
    {
        string imageBase64 = string.Empty;

        // The image is encoded unless there is no sprite or it is the sprite named
        // "video-place-holder", in which case an empty string is sent.
        if (Image.sprite2D != null && Image.sprite2D.name != "video-place-holder") 
            imageBase64 = Base64Encoder.EncodeTexture(Image.sprite2D.texture);

        // The validation failures return before any request is made. ShowErrorMessage hides the
        // spinner, but the OnLOCreated handler added by the caller stays subscribed until the next
        // save.
        if(string.IsNullOrEmpty(Question_Input.value)) 
        {
            ShowErrorMessage(Localization.Get("input_needquestion"));
            return false;
        }

        // A recording is required; without one nothing is sent.
        if(Audio.Recording == null) 
        {
            ShowErrorMessage(Localization.Get("input_needsound"));
            return false;
        }

        string audioBase64 = Base64Encoder.EncodeAudioClip(Audio.Recording);

        if(!_isCreate)
        {
            Debug.Log("saving edit");

            System.Collections.Generic.Dictionary<string, object> requestData = new System.Collections.Generic.Dictionary<string, object>();
            requestData.Add(SybeNex.Net.WebKeys.METHOD_NAME, SybeNex.Net.WebValues.METHOD_EDIT_LO_QUESTION);
            // The question text goes as both TITLE and DESCRIPTION, and type, answer type and
            // difficulty are fixed values.
            requestData.Add(SybeNex.Net.WebKeys.TITLE, Question_Input.value);
            requestData.Add(SybeNex.Net.WebKeys.DESCRIPTION, Question_Input.value);
            requestData.Add(SybeNex.Net.WebKeys.QUESTION_TYPE, "data");
            requestData.Add(SybeNex.Net.WebKeys.ANSWER_TYPE, "single");
            requestData.Add(SybeNex.Net.WebKeys.DIFFICULTY_LEVEL, "easy");
            // ORDER is one-based: editing the question at index 2 sends 3.
            requestData.Add(SybeNex.Net.WebKeys.ORDER, (_questionIndex + 1));

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> correctAnswersList = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
            // Every field in the pool is scanned, hidden ones too; only non-empty values are sent,
            // each as a one-entry dictionary keyed TEXT, in array order.
            foreach (var correctAnswer in correctAnswers)
            {
                Debug.Log("Bebop");
                System.Collections.Generic.Dictionary<string, string> correctAnswerDictionary = new System.Collections.Generic.Dictionary<string, string>();
                var correctAnswerValue = correctAnswer.GetComponent<UIInput>();

                if (correctAnswerValue.value != string.Empty && correctAnswerValue.value != null)
                {
                    correctAnswerDictionary.Add(SybeNex.Net.WebKeys.TEXT, correctAnswerValue.value);
                    correctAnswersList.Add(correctAnswerDictionary);
                }
            }

            requestData.Add(SybeNex.Net.WebKeys.CORRECT_ANSWERS, correctAnswersList);

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> incorrectAnswersList = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
            foreach (var incorrectAnswer in incorrectAnswers)
            {
                System.Collections.Generic.Dictionary<string, string> incorrectAnswerDictionary = new System.Collections.Generic.Dictionary<string, string>();
                
                var incorrectAnswerValue = incorrectAnswer.GetComponent<UIInput>();

                if (incorrectAnswerValue.value != string.Empty && incorrectAnswerValue.value != null)
                {
                    incorrectAnswerDictionary.Add(SybeNex.Net.WebKeys.TEXT, incorrectAnswerValue.value);
                    incorrectAnswersList.Add(incorrectAnswerDictionary);
                }
            }

            requestData.Add(SybeNex.Net.WebKeys.INCORRECT_ANSWERS, incorrectAnswersList);

            requestData.Add(SybeNex.Net.WebKeys.MESSAGE, "Correct!");
            requestData.Add(SybeNex.Net.WebKeys.INCORRECT_ANSWER_MESSAGE, "Incorrect!");
            requestData.Add(SybeNex.Net.WebKeys.GAME_ID, _gameId);
            // Only the edit request names the question, taken from the current index.
            requestData.Add(SybeNex.Net.WebKeys.QUESTION_ID, _currentQuestionData[_questionIndex].id);
            Debug.Log("question index = " + _questionIndex + " and question id = " + _currentQuestionData[_questionIndex].id);
            requestData.Add(SybeNex.Net.WebKeys.BASE64_ICON, imageBase64);
            requestData.Add(SybeNex.Net.WebKeys.BASE64_AUDIO, audioBase64);

            bool success = SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.Request(requestData, ApiCallback);

            if (success)
                Debug.Log("Success going up!");
            else 
            {
                GameEvents.ShowSpinner(false);
                Debug.Log("no success going up! D:");
            }
        }
        else 
        {
            // Same payload as the edit branch without QUESTION_ID; ORDER comes from the count
            // stored by OnFetchGameInfo.
            System.Collections.Generic.Dictionary<string, object> requestData = new System.Collections.Generic.Dictionary<string, object>();
            requestData.Add(SybeNex.Net.WebKeys.METHOD_NAME, SybeNex.Net.WebValues.METHOD_CREATE_LO_QUESTION);
            requestData.Add(SybeNex.Net.WebKeys.TITLE, Question_Input.value);
            requestData.Add(SybeNex.Net.WebKeys.DESCRIPTION, Question_Input.value);
            requestData.Add(SybeNex.Net.WebKeys.QUESTION_TYPE, "data");
            requestData.Add(SybeNex.Net.WebKeys.ANSWER_TYPE, "single");
            requestData.Add(SybeNex.Net.WebKeys.DIFFICULTY_LEVEL, "easy");
            requestData.Add(SybeNex.Net.WebKeys.ORDER, (_questionIndex + 1));

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> correctAnswersList = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
            foreach (var correctAnswer in correctAnswers)
            {
                System.Collections.Generic.Dictionary<string, string> correctAnswerDictionary = new System.Collections.Generic.Dictionary<string, string>();

                var correctAnswerValue = correctAnswer.GetComponent<UIInput>();

                if (correctAnswerValue.value != string.Empty && correctAnswerValue.value != null)
                {
                    correctAnswerDictionary.Add(SybeNex.Net.WebKeys.TEXT, correctAnswerValue.value);
                    correctAnswersList.Add(correctAnswerDictionary);
                }
            }
            requestData.Add(SybeNex.Net.WebKeys.CORRECT_ANSWERS, correctAnswersList);

            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> incorrectAnswersList = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
            foreach (var incorrectAnswer in incorrectAnswers)
            {
                System.Collections.Generic.Dictionary<string, string> incorrectAnswerDictionary = new System.Collections.Generic.Dictionary<string, string>();
                
                var incorrectAnswerValue = incorrectAnswer.GetComponent<UIInput>();

                if (incorrectAnswerValue.value != string.Empty && incorrectAnswerValue.value != null)
                {
                    incorrectAnswerDictionary.Add(SybeNex.Net.WebKeys.TEXT, incorrectAnswerValue.value);
                    incorrectAnswersList.Add(incorrectAnswerDictionary);
                }
            }

            requestData.Add(SybeNex.Net.WebKeys.INCORRECT_ANSWERS, incorrectAnswersList);

            requestData.Add(SybeNex.Net.WebKeys.MESSAGE, "Correct!");
            requestData.Add(SybeNex.Net.WebKeys.INCORRECT_ANSWER_MESSAGE, "Incorrect!");
            requestData.Add(SybeNex.Net.WebKeys.GAME_ID, _gameId);
            requestData.Add(SybeNex.Net.WebKeys.BASE64_ICON, imageBase64);
            requestData.Add(SybeNex.Net.WebKeys.BASE64_AUDIO, audioBase64);

            bool success = SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.Request(requestData, ApiCallback);

            if (success)
                Debug.Log("Success going up!");
            else 
            {
                GameEvents.ShowSpinner(false);
                Debug.Log("no success going up! D:");
            }
        }

        // Returns true once a request was attempted, whether or not it could be sent.
        return true;
    }

    public void EditNext() 
    {
        // Stops at the last question: with 3 questions, index 2 stays. Moving discards unsaved
        // changes because SetInformation overwrites the fields.
        if((_questionIndex + 1) < _currentQuestionData.Count) 
        {
            _questionIndex++;
            SetInformation(_currentQuestionData[_questionIndex]);

            UpdateEditStatus(_questionIndex);
        }
    }

    public void EditPrev() 
    {
        // Stops at the first question.
        if((_questionIndex - 1) >= 0) 
        {
            _questionIndex--;
            SetInformation(_currentQuestionData[_questionIndex]);

            UpdateEditStatus(_questionIndex);
        }
    }

    IEnumerator ApiCallback(WWW request)
    {
        yield return request;

        // A reply counts as a success when its text contains "None".
        if(request.text.Contains("None"))
        { }
        else
        {
            Debug.Log(request.error);
        }

        // On an expired signature Save runs again with the current field values; the OnLOCreated
        // handler added before the first try is still subscribed.
        if(request.text.Contains("Signature has expired"))
        {
            Debug.Log("Signature expired, retrying search game");
            Save();
            yield break;
        }

        // Any other reply without "None" is a refusal or a failure: its error shows and the panel
        // keeps what was entered.
        if(!request.text.Contains("None"))
        {
            ShowErrorMessage(request.error ?? request.text);
            yield break;
        }

        // Success is reported through GameEvents.LOAssigned.
        GameEvents.LOAssigned();
    }

    IEnumerator DeleteCallback(WWW request)
    {
        yield return request;

        if(request == null)
            yield break;

        if(request.text.Contains("None"))
        { }
        else
        {
            Debug.Log(request.error);
        }
        
        // On a token failure the delete is sent again for the same index.
        if(SybeNex.Utility.GeniuSingleton<SybeNex.Net.WebAPI>.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            DeleteQuestion();
            yield break;
        }
        // After a delete the whole game is reloaded in edit mode from the cached data, back at the
        // first question.
        EditQuestion(_data);
    }

//Component events
    void ImageSelected(Sprite sprite) 
    {
        // An image confirmed in the graphics bank goes to Icon and is resized.
        Icon.sprite2D = sprite;
        ResizeIcon();
    }
//End of Component events

//Unity events
    void OnEnable() 
    {
        // Bank selections are only received while the panel is active.
        GraphicsBankEvents.OnImageConfirmed += ImageSelected;
    }
    void OnDisable() 
    {
        GraphicsBankEvents.OnImageConfirmed -= ImageSelected;
        // Clearing here means each reopen starts with one empty field in each list.
        ClearAnswers();
    }

    /// <summary>
    /// Sub runs at least once and repeats until the index is back to 1: from 3 it hides fields 2
    /// and 1. From 0, left by a question with no correct answers, the first Sub goes to -1, clears
    /// field 0 and resets the index to 1. Field 0 is only cleared by the loop when it starts at 1,
    /// so the explicit clear below covers it in every case.
    /// </summary>
    void ClearAnswers() 
    {
        //Clear out all content in the fields if they are enabled
        // Sub all the correct answers.
        do
            SubCorrectQuestionField();
        while(correctFieldSizeIndex != 1);

        // Clear in case there are still contents
        correctFieldSizeIndex = 0;
        UIInput correctAnswer = correctAnswers[correctFieldSizeIndex].GetComponent<UIInput>();
        correctAnswer.value = null;
        correctFieldSizeIndex = 1;

        // Sub all the incorrect answers.
        do
            SubIncorrectQuestionField();
        while(incorrectFieldSizeIndex != 1);

        // Clear in case there are still contents
        incorrectFieldSizeIndex = 0;
        UIInput incorrectAnswer = incorrectAnswers[incorrectFieldSizeIndex].GetComponent<UIInput>();
        incorrectAnswer.value = null;
        incorrectFieldSizeIndex = 1;
    }
//End of Unity events

    void ShowErrorMessage(string msg) 
    {
        // Fades the message in and schedules its fade-out 5 seconds later through Invoke by method
        // name; each call schedules its own fade-out.
        ErrorMessage = msg;
        ErrorMessageTween.enabled = true;
        ErrorMessageTween.PlayForward();
        Invoke("HideErrorMessage", 5f);
        // Hides the spinner so failure paths do not leave it showing.
        GameEvents.ShowSpinner(false);
    }

    void HideErrorMessage() 
    {
        ErrorMessageTween.PlayReverse();
    }
}
