using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using SybeNex;
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;

/// <summary>
/// One card in the review grid. It holds the game's data and sends approve, reject and delete
/// requests for it.
/// </summary>
public class GameReviewController : MonoBehaviour
{
    public string Id;

    public UI2DSprite GameImage;
    private SearchGameData _data;
    public UIInput DeleteMessage;
    public GameObject Approval_Popup;
    public GameObject Delete_Popup;
    public string DateOfSubmition;
    public GameObject Submit_Button;
    public GameObject Submitted_Button;
    public GameObject Submitted_Rejected_Button;
    public string Submitter;

    CreateGameController _createGame;
    Gamelist_Controller _gameList;

    [HideInInspector]
    public string Title
    {
        get
        {
            return _data != null ? _data.title : String.Empty;
        }
    }

    [HideInInspector]
    public string Description
    {
        get
        {
            return _data != null ? _data.description : String.Empty;
        }
    }

    int statusToChangeTo = 5;

    public void OpenDeletePopup()
    {
        Delete_Popup.transform.position = Vector3.zero;
        Delete_Popup.SetActive(true);
    }

    public void OpenApprovalPopup()
    {
        Approval_Popup.transform.position = Vector3.zero;
        Approval_Popup.SetActive(true);
    }

    public void SetGameData(SearchGameData value, int isSubmited, CreateGameController gameController, Gamelist_Controller gameList)
    {
        _data = value;
        _createGame = gameController;
        _gameList = gameList;
        Id = value.id.ToString();
        Debug.Log("Status of card ==== " + value.status);
        // Decline sends status 5 and Accept sends status 6. A card in status 5 shows the rejected
        // button, a card in status 6 shows the submitted button, and any other status shows the
        // submit button.
        if (value.status == "5")
        {
            SetReviewButtonActive(false, false, true);
        }
        else if (value.status == "6")
        {
            SetReviewButtonActive(false, true, false);
        }
        else
        {
            SetReviewButtonActive(true, false, false);
        }

        if (!String.IsNullOrEmpty(_data.resource_image))
        {
            StartCoroutine(LoadImage(_data.resource_image));
        }
    }

    private void SetReviewButtonActive(bool submit, bool submitted, bool rejected)
    {
        Submit_Button.SetActive(submit);
        Submitted_Button.SetActive(submitted);
        Submitted_Rejected_Button.SetActive(rejected);
    }

    IEnumerator LoadImage(string url)
    {
        // Frees unused textures before loading a new one.
        Resources.UnloadUnusedAssets();
        WWW www = new WWW(url);

        yield return www;

        // On error the card keeps whatever sprite it already had.
        if (www.isDone && www.error == null)
        {
            Texture2D image = www.texture;
            GameImage.sprite2D = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            ResizeIcon();
        }
        else
        {
            UnityEngine.Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
    }

    /// <summary>
    /// MakePixelPerfect needs free aspect to snap the widget to the texture's native size. Locking
    /// to height then fixes the height at 475 and scales the width by the texture's ratio. For
    /// example, a 1000x500 texture becomes 950x475. That is over 900, so the width is clamped to
    /// 900 and the height follows at about 428.
    /// </summary>
    private void ResizeIcon()
    {
        GameImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        GameImage.MakePixelPerfect();
        GameImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        GameImage.height = 475;

        if (GameImage.width > 900)
        {
            GameImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            GameImage.width = 900;
        }
    }

    /// <summary>
    /// Stores the game id before loading the game scene, so that scene knows which game to open.
    /// </summary>
    void OnClick ()
    {
        Globals.SetGameID (_data.id);
        PlayerPrefs.SetInt("BackFromReview", 1);
		UnityEngine.SceneManagement.SceneManager.LoadScene("04_Game");
	}

    public void Accept()
    {
        SendChangeStatusResource(6, DeleteMessage.value);
    }

    public void Decline()
    {
        SendChangeStatusResource(5, DeleteMessage.value);
    }

    /// <summary>
    /// Sends the game id to the server to change the status of the card
    /// [satus] to change the value so that it can be sent to the server
    /// [message] the message that is sent to the server
    /// </summary>
    public void SendChangeStatusResource(int statusValueToUse, string message = null)
    {
        // Kept so the token-failure retry in the callback can resend the same status.
        statusToChangeTo = statusValueToUse;
        GameEvents.ShowSpinner(true); // Show Modal
        UnityEngine.Debug.Log("Sending change status resource = ");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_CSR);
        parameters.Add(WebKeys.GAME_ID, _data.id);
        parameters.Add(WebKeys.STATUS, statusValueToUse);
        // A null message leaves the message key out of the request. An empty string is still sent.
        if (message != null)
        {
            parameters.Add(WebKeys.MESSAGE, message);
        }
        bool request = GeniuSingleton<WebAPI>.Instance.Request(parameters, ChangeStatusResourceCallback);
    }

    private IEnumerator ChangeStatusResourceCallback(WWW response)
    {
        yield return response;
        UnityEngine.Debug.Log("ChangeStatusResourceCallback = " + response.text);
        GameEvents.ShowSpinner(false); // Hide Modal
        // On an expired signature, the request is resent with the stored status and the current
        // text of DeleteMessage. The spinner has already been hidden and is shown again by the
        // resend.
        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
        {
            UnityEngine.Debug.Log("Signature expired, retrying search game");
            SendChangeStatusResource(statusToChangeTo, DeleteMessage.value);
            yield break;
        }
        // Only the approval popup is closed here. The review list is then rebuilt from the server,
        // which destroys this card.
        Approval_Popup.SetActive(false);
        _gameList.ShowGamesToReview();
    }

    public void OpenSettings()
    {
        UnityEngine.Debug.Log("opensettingscalled");
        _createGame.EditGame(_data, gameObject);
    }

    public void DeleteGame()
    {
        GameEvents.ShowSpinner(true); // Show Modal

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_DELETE_LO);
        parameters.Add(WebKeys.GAME_ID, _data.id.ToString());

        bool request = GeniuSingleton<WebAPI>.Instance.Request(parameters, DeleteCallback);
        // If the request could not be queued, no callback will ever hide the spinner, so it is
        // hidden here.
        if (request)
        {
            UnityEngine.Debug.Log("Success going up!");
        }
        else
        {
            GameEvents.ShowSpinner(false); // Hide Modal
            UnityEngine.Debug.Log("no success going up! D:");
        }
    }

    /// <summary>
    /// Retries the whole delete on an expired signature.
    /// </summary>
    private IEnumerator DeleteRejectCallback(WWW request)
    {
        yield return request;

        if (request == null) yield break;

        if (!request.text.Contains("None"))
        {
            UnityEngine.Debug.Log(request.error);
        }

        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text))
        {
            UnityEngine.Debug.Log("Signature expired, retrying search game");
            DeleteGame();
            yield break;
        }
    }

    private IEnumerator DeleteCallback(WWW request)
    {
        yield return request;

        if (request == null) yield break;

        UnityEngine.Debug.Log(request.text);
        if (request.error != null)
        {
            UnityEngine.Debug.Log(request.error);
            GameEvents.ShowSpinner(false); // Hide Modal
            yield break;
        }

        // The parent table is looked up before this object is destroyed, so the grid can still be
        // repositioned to close the gap.
        UITable grid = NGUITools.FindInParents<UITable>(gameObject);
        NGUITools.Destroy(gameObject);
        if (grid != null)
        {
            grid.repositionNow = true;
            grid.Reposition();
        }
        GameEvents.ShowSpinner(false); // Hide Modal
    }
}

/// <summary>
/// Screen controller for the game list. The search filters live in InformationController.Search and
/// stay set between calls, so each mode resets the fields it does not use.
/// </summary>
public class Gamelist_Controller : MonoBehaviour 
{
    public GameObject Panel_Grades;

	public GameObject Panel_Results;
    public GameObject Panel_Reviews;

    public GameObject Panel_Overlay;
    public GameObject Panel_MyKids;

    public GameObject Scrollview_Results;
    public GameObject PrefabAddClass;
    public GameObject PrefabAddKid;

    public UILabel PageTitleLabel;
    public UILabel NoResults;
    public UILabel NoResultsReview;
    public UI2DSprite NoResultsMyGamesIcon;
    public UI2DSprite NoResultsAssignIcon;
    [Header("Language Toggles")]
	public GameObject LanguageParent;
	public UI2DSprite EnglishButton;
	public Sprite English_Selected;
	public Sprite English_Unselected;
	public UI2DSprite SpanishButton;
	public Sprite Spanish_Selected;
	public Sprite Spanish_Unselected;

    public UITable GameCardGrid;
    public UITable GameReviewGrid;
    public GameObject GameCard;
    public GameObject GameReview;

    public string FilterText;
    
    [Header("General")]
    public CreateGameController CreateGame;
    	
	public UIInput SearchInput;

    public GameObject CreateGameButton;
    public GameObject MyAssignmentsButton;

    private const int GAMEREVIEWLISTMAXSIZE = 10;

	[Header("Game List")]
    private List<SearchGameData> _gameList = new List<SearchGameData>();

    /// <summary>
    /// Locks this screen to portrait orientation, upright or upside down.
    /// </summary>
    void Awake ()
    {
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.orientation = ScreenOrientation.Portrait;
    }

    /// <summary>
    /// Each subscription has a matching removal in OnDisable, so a disabled screen receives no
    /// events.
    /// </summary>
    void OnEnable ()
    {
        GameEvents.OnLOCreated += SearchAgain;
        InformationEvents.OnRequestClassesAndKidsSucceeded += CheckClasses;
        InformationEvents.OnRequestChildrenSucceeded += CheckChildren;
    }

    void OnDisable ()
    {
        GameEvents.OnLOCreated -= SearchAgain;
        InformationEvents.OnRequestClassesAndKidsSucceeded -= CheckClasses;
        InformationEvents.OnRequestChildrenSucceeded -= CheckChildren;
    }

    /// <summary>
    /// Creating a game clears the list and returns to the user's own games.
    /// </summary>
    private void SearchAgain()
    {
        DeleteOldEntries();
        ToggleLanding();
    }

    public void CheckClasses()
    {
        // Adds the add-class prompt only for class-access accounts with no classes. It is added at
        // most once, by checking UI Root's children by name.
        if (Midelio.Singleton<InformationController>.Instance.classes.Count <= 0 && Midelio.Singleton<InformationController>.Instance.access == "class")
        {
            GameObject uiRoot = GameObject.Find("UI Root");
            int count = uiRoot.transform.childCount;

            bool addPrompt = true;
            for (int i = 0; i < count; i++)
            {
                if (uiRoot.transform.GetChild(i).name.Contains("AddNewClass"))
                {
                    addPrompt = false;
                    break;
                }
            }

            if (addPrompt)
            {
                NGUITools.AddChild(uiRoot, PrefabAddClass);
            }
        }
	}

    public void CheckChildren()
    {
        Debug.Log("account type is " + Globals.GetAccess());
        Debug.Log("num kids is " + Midelio.Singleton<InformationController>.Instance.children.students.Count);

        // The kids panel opens only for parent accounts with no students.
        if (Midelio.Singleton<InformationController>.Instance.children.students.Count <= 0 && Globals.GetAccess() == "parent")
        {
            Panel_MyKids.SetActive(true);
        }
    }

	void Start()
    {
        // Guests get both buttons greyed to (124,124,124) with their colliders off, so they cannot
        // be clicked. Other accounts get both restored to full white and clickable.
        if (Midelio.Singleton<InformationController>.Instance.isGuest)
        {
            CreateGameButton.GetComponent<BoxCollider>().enabled = false;
            CreateGameButton.GetComponent<UI2DSprite>().color = new Color32(124, 124, 124, 255);

            MyAssignmentsButton.GetComponent<BoxCollider>().enabled = false;
            MyAssignmentsButton.GetComponent<UI2DSprite>().color = new Color32(124, 124, 124, 255);
        }
        else
        {
            CreateGameButton.GetComponent<BoxCollider>().enabled = true;
            CreateGameButton.GetComponent<UI2DSprite>().color = new Color32(255, 255, 255, 255);

            MyAssignmentsButton.GetComponent<BoxCollider>().enabled = true;
            MyAssignmentsButton.GetComponent<UI2DSprite>().color = new Color32(255, 255, 255, 255);
        }


        bool isAfterEditing = false;
        if (!String.IsNullOrEmpty(Midelio.Singleton<InformationController>.Instance.lastSearch))
        {
            SearchInput.value = Midelio.Singleton<InformationController>.Instance.lastSearch;
        }

        // The flag is reset before it is acted on, so it triggers only once per return. The review
        // list wins if both flags are set.
        if (PlayerPrefs.GetInt("BackFromReview", 0) == 1)
        {
            PlayerPrefs.SetInt("BackFromReview", 0);
            isAfterEditing = true;
            ShowGamesToReview();
        }
        else if (PlayerPrefs.GetInt("BackFromGame", 0) == 1)
        {
            PlayerPrefs.SetInt("BackFromGame", 0);
            isAfterEditing = true;
            Search(SearchInput.value);
        }
        
        // This block is skipped only when the user is both a student and a guest. That case shows
        // the grade panel instead of fetching.
        if (!Midelio.Singleton<InformationController>.Instance.access.Contains("student") || !Midelio.Singleton<InformationController>.Instance.isGuest)
        {
            // After returning from a game, Search or ShowGamesToReview above has already sent a
            // request, so a second fetch is skipped.
            if (!isAfterEditing)
            {
                FetchFromServer(UInt32.MaxValue);
            }

            // Subscribed once per Start. GameCardGrid uses this sort order when it repositions.
            this.GameCardGrid.onCustomSort += this.CustomSort;
        }
		else
		{
			Panel_Grades.SetActive (true);
			Panel_Results.SetActive (false);
		}
	}

    /// <summary>
    /// Passing t2 before t1 reverses CompareTo, so the grid lists cards in descending Id order.
    /// </summary>
    public int CustomSort(Transform t1, Transform t2)
    {
        GameItemController P1 = t1.GetComponent<GameItemController> ();
        GameItemController P2 = t2.GetComponent<GameItemController> ();
        return uint.Parse(P2.Id).CompareTo(uint.Parse(P1.Id));
    }

    /// <summary>
    /// Function gets the data from the server
    /// </summary>
	public void FetchFromServer(uint uid = UInt32.MaxValue, string searchString = null)
	{
        GameEvents.ShowSpinner(true); // Show Modal

        Scrollview_Results.GetComponent<UIScrollView>().ResetPosition();

        // The filter label follows the first matching rule: grade, then career set, then
        // assignments, then own games, then the raw search text.
        if (InformationController.Search.Grade != UInt32.MaxValue)
        {
            string gradeString = ConvertGrade(InformationController.Search.Grade);   

            if (!String.IsNullOrEmpty(searchString))
            {
                FilterText = String.Format("Grade {0}", gradeString) + " - " + searchString;
            }
            else
            {
                FilterText = String.Format("Grade {0}", gradeString);
            }
        }
        else if (InformationController.Search.CareerSet == 1)
        {
            FilterText = Localization.Get("career_vlearn");
        }
        else if (InformationController.Search.OnlyAssigned == 1)
        {
            FilterText = Localization.Get("gamelist_settings_teacherassignments");
        }
        else if (!InformationController.Search.AllGames)
        {
            FilterText = Localization.Get("gamelist_settings_teachervlearns");
        }
        else
        {
            FilterText = searchString;
        }

        // Assignment mode uses a separate method with no filter parameters. Every other mode goes
        // through the game search.
        if (InformationController.Search.OnlyAssigned != 1)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEARCH_GAMES);
            parameters.Add(WebKeys.APP_NAME, Globals.GetAppName());
            
            if (!InformationController.Search.AllGames)
            {
                parameters.Add(WebKeys.SEARCH_MY_GAMES, "True");
            }
            else
            {
                parameters.Add(WebKeys.SEARCH_MY_GAMES, "False");
            }

            if (InformationController.Search.Grade != UInt32.MaxValue)
            {
                parameters.Add(WebKeys.SEARCH_GRADE_ID, InformationController.Search.Grade);
            }

            if (InformationController.Search.Language != UInt32.MaxValue)
            {
                // The server numbers languages from 1 while Search.Language uses 0 for English and
                // 1 for Spanish, so English is sent as 1 and Spanish as 2. UInt32.MaxValue means
                // no language filter, and the key is then left out.
                parameters.Add(WebKeys.SEARCH_LANGUAGE_ID, (InformationController.Search.Language + 1)); // A bit hacky, Servers use languages starting on 1 instead of 0
            }

            if (!String.IsNullOrEmpty(searchString))
            {
                parameters.Add(WebKeys.SEARCH_KEYWORDS, searchString);
            }
            else
            {
                parameters.Add(WebKeys.SEARCH_KEYWORDS, String.Empty);
            }

            bool request = GeniuSingleton<WebAPI>.Instance.Request(parameters, GameListCallback);        
        }
        else
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_ASSIGNMENTS);
            bool request = GeniuSingleton<WebAPI>.Instance.Request(parameters, GameListCallback);        
            if (!request)
                GameEvents.ShowSpinner(false); // Hide Modal
        }
    }

    /// <summary>
    /// Maps server grade ids to display labels. For example, 2 gives "Prek", 4 gives "K" and 5
    /// gives "1". The label is one less than the id from 5 to 16, and any unlisted id, including 3,
    /// gives "0".
    /// </summary>
    private string ConvertGrade(uint grade)
    {
        switch (grade)
        {
            case 2:  return "Prek";
            case 4:  return "K";
            case 5:  return "1";
            case 6:  return "2";
            case 7:  return "3";
            case 8:  return "4";
            case 9:  return "5";
            case 10: return "6";
            case 11: return "7";
            case 12: return "8";
            case 13: return "9";
            case 14: return "10";
            case 15: return "11";
            case 16: return "12";
            default: return "0";
        }
    }

    private void UpdateNoGameResultsHUD(string locKey, bool UseGameIcon, bool UseAssignIcon)
    {
        NoResults.text = Localization.Get(locKey);
        NoResultsMyGamesIcon.gameObject.SetActive(UseGameIcon);
        NoResultsAssignIcon.gameObject.SetActive(UseAssignIcon);
    }

    /// <summary>
    /// The main callback that gets the data from the server
    /// </summary>
	private IEnumerator GameListCallback( WWW request )
    {
        yield return request;
        if (request == null) yield break;
        // Collects garbage before new cards are built from this response.
        System.GC.Collect ();
        Resources.UnloadUnusedAssets();

        // On an expired signature, the default search is re-run with no keywords.
        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text))
        {
            UnityEngine.Debug.Log("Signature expired, retrying search game");
            FetchFromServer(UInt32.MaxValue);
            yield break;
        }

        // On error, the existing cards and panels are left as they were. The reposition and
        // spinner steps below still run.
        if (request.error == null)
        {
            // Declare the game array
			_gameList = new List<SearchGameData>();
			Panel_Results.SetActive (true);
			Panel_Grades.SetActive (false);
            Panel_Reviews.SetActive(false);

            GameListData gamelistData = new GameListData();
            		// The same response text is parsed as three shapes. A non-empty Resources list
            		// replaces Games. In assignment mode, Assignments replaces both further down.
            		gamelistData = JsonUtility.FromJson<GameListData> (request.text);

            ResourcesListData resourceData = new ResourcesListData ();
			resourceData = JsonUtility.FromJson<ResourcesListData>  (request.text);

            int resourceCounter = resourceData.Resources.Count;
            if(resourceCounter > 0)
            {
                gamelistData.Games = resourceData.Resources;
            }

            // Language toggles are shown only when browsing all games outside assignment mode.
            if (InformationController.Search.AllGames && InformationController.Search.OnlyAssigned != 1)
            {
                LanguageParent.SetActive(true);
            }
            else
            {
                LanguageParent.SetActive(false);
            }

            // Assignment mode takes precedence over any Games or Resources parsed above.
            if (InformationController.Search.OnlyAssigned == 1)
            {
                AssignmentListData assignmentData = new AssignmentListData();
				assignmentData = JsonUtility.FromJson<AssignmentListData> (request.text);
                gamelistData.Games = assignmentData.Assignments;
            }

			if(gamelistData.Games.Count <= 0)
			{   
                UnityEngine.Debug.Log("no games!");
                if (InformationController.Search.OnlyAssigned == 1)
                {
                    UpdateNoGameResultsHUD("nogames_assignments", UseGameIcon: false, UseAssignIcon: true);
                }
                else if (!InformationController.Search.AllGames)
                {
                    UpdateNoGameResultsHUD("nogames_mine", UseGameIcon: true, UseAssignIcon: false);
                }
                else
                {
                    // Browsing all games reuses the "nogames_mine" text but shows no icon.
                    UpdateNoGameResultsHUD("nogames_mine", UseGameIcon: false, UseAssignIcon: false);
                }

				NoResults.gameObject.SetActive (true);
			}
			else
			{
				NoResults.gameObject.SetActive (false);
                NoResultsMyGamesIcon.gameObject.SetActive(false);
                NoResultsAssignIcon.gameObject.SetActive(false);
			}

        for (int i = 0; i < gamelistData.Games.Count; i++)
        {
            // The check uses <=, so indices 0 through 10 get cards: at most GAMEREVIEWLISTMAXSIZE
            // + 1 = 11. The loop breaks at index 11, so _gameList holds only the entries that got
            // a card.
            if (i <= GAMEREVIEWLISTMAXSIZE)
            {
                // Every entry is flagged as assigned in assignment mode. Otherwise only the exact
                // string "true" sets the flag, so "True" or "1" leaves it false.
                if (gamelistData.Games[i].assigned == "true" || InformationController.Search.OnlyAssigned == 1)
                {
                    gamelistData.Games[i].is_assigned = true;
                }
                else
                {
                    gamelistData.Games[i].is_assigned = false;
                }
                GameObject newobj = NGUITools.AddChild(GameCardGrid.gameObject, GameCard);
                GameItemController game = newobj.GetComponent<GameItemController>();
				game.SetGameData(gamelistData.Games[i], CreateGame, this);
            }
            else
            {
                break;
            }
            
            _gameList.Add(gamelistData.Games[i]);
        }
        }
        else
        {
            UnityEngine.Debug.Log(request.error);
        }

        // Waits a second so the new cards exist before the grid repositions and the scroll view
        // springs back.
        yield return new WaitForSeconds(1);

        GameCardGrid.repositionNow = true;
        GameCardGrid.Reposition();

        SpringPanel spring = Scrollview_Results.GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.enabled = true;
        }
        else
        {
            // With no SpringPanel yet, Begin adds one and scrolls toward (0, 6, 0) at strength 8.
            SpringPanel.Begin(Scrollview_Results, new UnityEngine.Vector3(0, 6, 0), 8.0f);
        }

        yield return new WaitForSeconds(1);

        // The spinner stays up about two seconds after the response arrives because of the two
        // waits above.
        GameEvents.ShowSpinner(false); // Hide Modal
    }

	/// <summary>
	/// Clears the keyword, grade and career filters and lists all games. Language and assignment
	/// mode are left as they were.
	/// </summary>
	public void ClearSearch()
	{
		SearchInput.value = Localization.Get ("gamelist_search");
		InformationController.Search.AllGames = true;
		InformationController.Search.Grade = UInt32.MaxValue;
		InformationController.Search.CareerSet = 0;
		FetchFromServer (UInt32.MaxValue);
	}

	public void ToggleLanding()
	{
        DeleteOldEntries();

		PageTitleLabel.text = Localization.Get ("gamelist_settings_teachervlearns");
		LanguageParent.SetActive (false);
		PageTitleLabel.gameObject.SetActive (true);

		InformationController.Search.AllGames = false;
		InformationController.Search.Language = UInt32.MaxValue;
		InformationController.Search.OnlyAssigned = 0;
		InformationController.Search.CareerSet = 0;

		// AllGames was set to false just above, so the else branch runs and the fetch uses the
		// user's id with the grade filter cleared.
		if(InformationController.Search.AllGames == true)
		{
			FetchFromServer (UInt32.MaxValue);
		}
		else
		{
			SearchInput.value = Localization.Get ("gamelist_search");
			InformationController.Search.Grade = UInt32.MaxValue;
			FetchFromServer (Globals.GetUserID());
		}
	}

	public void Search(string searchString)
	{
		// The placeholder text counts as an empty search, so it is never sent as keywords.
		if (searchString == Localization.Get ("gamelist_search"))
			searchString = string.Empty;        

        // Stored so Start can restore the search field when the screen is reopened.
        Midelio.Singleton<InformationController>.Instance.lastSearch = searchString;

        if (InformationController.Search.AllGames == true)
			FetchFromServer (UInt32.MaxValue, searchString);
		else
			FetchFromServer (Globals.GetUserID(), searchString);
	}

	/// <summary>
	/// Choosing a grade switches to all games with that grade and drops the career and assignment
	/// modes.
	/// </summary>
	public void ChangeGradeId (uint gradeId)
	{
		LanguageParent.SetActive (true);
		PageTitleLabel.gameObject.SetActive (false);

		InformationController.Search.Grade = gradeId;
		InformationController.Search.CareerSet = 0;
		InformationController.Search.OnlyAssigned = 0;
		InformationController.Search.AllGames = true;

		Search (SearchInput.value);
	}

	/// <summary>
	/// Clears every other filter. Assignment mode then replaces any search results in
	/// GameListCallback.
	/// </summary>
	public void OnlyAssigned()
	{   
        DeleteOldEntries();

		InformationController.Search.Language = UInt32.MaxValue;
		InformationController.Search.OnlyAssigned = 1;
		InformationController.Search.CareerSet = 0;
		InformationController.Search.Grade = UInt32.MaxValue;
		InformationController.Search.AllGames = true;

		PageTitleLabel.text = Localization.Get("gamelist_settings_teacherassignments");
		LanguageParent.SetActive (false);
		PageTitleLabel.gameObject.SetActive (true);

		Search (SearchInput.value);
	}

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old children are still present during
    /// the current frame.
    /// </summary>
    public void DeleteOldEntries()
    {
        foreach (Transform entry in GameCardGrid.transform)
        {
            Destroy(entry.gameObject);
        }

        foreach (Transform entry in GameReviewGrid.transform)
        {
            Destroy(entry.gameObject);
        }
    }

    public void ReturnToTitleScreen() 
	{
        DeleteOldEntries();
		UnityEngine.SceneManagement.SceneManager.LoadScene ("01_Start");
	}

	public void EnglishSelected()
	{
		// Pressing the selected language again clears the language filter. Otherwise English
		// becomes the filter.
		if (InformationController.Search.Language == 0) 
		{
			InformationController.Search.Language = UInt32.MaxValue;

			SpanishButton.sprite2D = Spanish_Unselected;
			EnglishButton.sprite2D = English_Unselected;
		}
		else
		{
			InformationController.Search.Language = 0;

			SpanishButton.sprite2D = Spanish_Unselected;
			EnglishButton.sprite2D = English_Selected;
		}

        DeleteOldEntries();
        Search (SearchInput.value);
	}

	public void SpanishSelected()
	{
		// Pressing the selected language again clears the language filter. Otherwise Spanish
		// becomes the filter.
		if (InformationController.Search.Language == 1) 
		{
			InformationController.Search.Language = UInt32.MaxValue;

			SpanishButton.sprite2D = Spanish_Unselected;
			EnglishButton.sprite2D = English_Unselected;
		}
		else
		{
			InformationController.Search.Language = 1;

			SpanishButton.sprite2D = Spanish_Selected;
			EnglishButton.sprite2D = English_Unselected;
		}

        DeleteOldEntries();
        Search (SearchInput.value);
	}

    /// <summary>
    /// Plain keyword search across all games with grade, career and assignment filters cleared.
    /// Language is kept.
    /// </summary>
    public void OnlySearch()
    {
        DeleteOldEntries();
        InformationController.Search.OnlyAssigned = 0;
        InformationController.Search.CareerSet = 0;
        InformationController.Search.Grade = UInt32.MaxValue;
        InformationController.Search.AllGames = true;

        LanguageParent.SetActive(true);
        PageTitleLabel.gameObject.SetActive(false);

        Search(SearchInput.value);
    }

	/// <summary>
	/// Only grade and career are reset, so AllGames, assignment mode and language stay as they
	/// were.
	/// </summary>
	public void SearchCareerVlearns()
	{
		PageTitleLabel.text = Localization.Get ("career_vlearn");
		LanguageParent.SetActive (false);
		PageTitleLabel.gameObject.SetActive (true);

		InformationController.Search.Grade = UInt32.MaxValue;
		InformationController.Search.CareerSet = 1;

		Search (SearchInput.value);
	}

    public void ShowGamesToReview()
    {
        GameEvents.ShowSpinner(true); // Show Modal

        DeleteOldEntries();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEARCH_APPROVER);
        // These two values are fixed for every approver search.
        parameters.Add("game", "spellingbee"); // Don't take this for granted
        parameters.Add("type", "game"); // Don't take this for granted

        bool request = GeniuSingleton<WebAPI>.Instance.Request(parameters, GamesToReviewCallback);

        // The title is set right away. The list itself is filled when the callback arrives.
        PageTitleLabel.text = Localization.Get("gamelist_settings_teachervlearns");
        LanguageParent.SetActive(false);
        PageTitleLabel.gameObject.SetActive(true);
    }

    private IEnumerator GamesToReviewCallback(WWW request)
    {
        yield return request;
        if (request == null) yield break;
        UnityEngine.Debug.Log("gamestoreviewcallback response = " + request.text);
        // Retries the whole approver search on an expired signature.
        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text))
        {
            UnityEngine.Debug.Log("Signature expired, retrying search game");
            ShowGamesToReview();
            yield break;
        }

        if (request.error == null)
        {
            // Declare the game array
            _gameList = new List<SearchGameData>();
            Panel_Results.SetActive(false);
            Panel_Grades.SetActive(false);
            Panel_Reviews.SetActive(true);

            ResourcesListData resourceData = new ResourcesListData();
            resourceData = JsonUtility.FromJson<ResourcesListData>(request.text);
            int resourceCounter = resourceData.Resources.Count;
            if (resourceCounter > 0)
            {
                for (int i = 0; i < resourceData.Resources.Count; i++)
                {
                    UnityEngine.Debug.Log("Fun time again" );
                    SearchGameData data = resourceData.Resources[i];
                    // Review entries are always flagged as assigned.
                    data.is_assigned = true;
                    _gameList.Add(data);
                    // Every resource is added to _gameList, but only indices 0 through 10 get a
                    // card. With 15 results, _gameList holds 15 and the grid shows 11.
                    if (i <= GAMEREVIEWLISTMAXSIZE)
                    {
                        UnityEngine.Debug.Log("Adding card");
                        GameObject newobj = NGUITools.AddChild(GameReviewGrid.gameObject, GameReview);
                        
                        GameReviewController game = newobj.GetComponent<GameReviewController>();
                        game.SetGameData(resourceData.Resources[i], 0, CreateGame, this);
                    }

                    
                }

            }

            if (resourceCounter <= 0)
            {
                NoResultsReview.text = Localization.Get("nogames_reviews");
                NoResultsReview.gameObject.SetActive(true);
            }
            else
            {
                NoResultsReview.gameObject.SetActive(false);
            }
            
        }
        else
        {
            UnityEngine.Debug.Log(request.error);
        }

        // Waits a frame so the new cards exist before the grid repositions.
        yield return new WaitForEndOfFrame();
        GameReviewGrid.repositionNow = true;
        GameReviewGrid.Reposition();

        SpringPanel spring = Scrollview_Results.GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.enabled = true;
        }
        else
        {
            SpringPanel.Begin(Scrollview_Results, new UnityEngine.Vector3(0, 6, 0), 8.0f);
        }

        yield return new WaitForSeconds(1);

        GameEvents.ShowSpinner(false); // Hide Modal
    }
}
