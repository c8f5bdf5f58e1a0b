/*
 * Drives one game card in a list. SetGameData takes a SearchGameData record and the two owning
 * controllers, then picks which of three panels to show, sets the status and assignment sprites,
 * starts the image downloads and sets up the high-five sprites. Button handlers send requests
 * through WebAPI.Instance and pass a coroutine callback. When a callback sees a token failure it
 * calls its sender again; otherwise it hides the spinner and may update _data and the sprites.
 * While enabled, the card listens to GameEvents and acts only on events whose id matches _data.id.
 * SetGameData must run before the handlers, because nearly all of them read _data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SybeNex.Models;
using SybeNex.Utility;
using SybeNex.Net;
using System.IO;
using MiniJSON;

public class GameItemController : MonoBehaviour {
    public GameObject MyGame;
    public GameObject OthersGame;
    public GameObject AssignedPanel;
    public Sprite EmptySprite, HalfSprite, FilledSprite;
    /// <summary>
    /// ApplyRating writes the same sprite at each index into all three star arrays. Each array
    /// needs at least as many entries as the highest index a rating reaches, which is five for
    /// ratings up to 5.
    /// </summary>
    public UI2DSprite[] Stars;
    public UI2DSprite[] Stars2;
    public UI2DSprite[] Stars3;
    public Sprite PendingButton;
    public Sprite SubmitButton;
    public Sprite PublishedButton;
    public Sprite Delete_Enabled, Delete_Disabled;
    public UI2DSprite DeleteButton;
    public Sprite Settings_Enabled, Settings_Disabled;
    public UI2DSprite SettingsButton;
    public UI2DSprite ActionButton;
    public Sprite Assign;
    public Sprite Assigned;
    public Sprite Completed;

    public UI2DSprite[] High5Renders;
    public Sprite Liked;
    public Sprite NotLiked;

    public GameObject SubmitPanel;
    public GameObject VrIcon;
    public UI2DSprite AssignStatus;
    /// <summary>
    /// Holds the localized text that ApplyStatus picks. A status outside the switch leaves the
    /// previous text in place.
    /// </summary>
    [HideInInspector]
    public string CurrentStatus;

    public Sprite CreatorIcon;
    /// <summary>
    /// String copy of _data.id, set in SetGameData.
    /// </summary>
    public string Id;
    public UI2DSprite GameImage;

    private CreateGameController _createGame;

    private SearchGameData _data;
    private string _status;
    private string _currentHighFiveStatus = "false";
    /// <summary>
    /// Drives SetUpHighFiveDisplay. SetGameData sets it from a string comparison, and
    /// GameDataCallback sets it from a JSON boolean.
    /// </summary>
    private bool _HighFived;
    private int _highFiveCount;
    public GameObject AssignButton, HighFiveButton, CommentsButton;
    public GameObject DeletePopup, SubmitPopup;

    /// <summary>
    /// Set only by PendingAction's non-student branch. CloseSubmitPopup uses it once and clears it,
    /// so the parent list toggles only once per submission.
    /// </summary>
    private bool shouldReloadOnClose;

    /// <summary>
    /// These three return an empty string until SetGameData has run. LOAssigned overwrites the
    /// underlying fields locally without a server reload.
    /// </summary>
    public string Message {
        get { return _data == null ? string.Empty : _data.message; }
    }
    public string Due {
        get { return _data == null ? string.Empty : _data.due_date; }
    }
    public string Assigner {
        get { return _data == null ? string.Empty : _data.assigned_by; }
    }

    [HideInInspector]
    public string Title { 
        get { return (_data != null) ? _data.title : string.Empty; }
    }
    [HideInInspector]
    public string Description {
        get { return (_data != null) ? _data.description : string.Empty; }
    }

    [HideInInspector]
    public int AmountComments {
        get { return (_data != null) ? _data.total_comments : 0; }
    }

    [HideInInspector]
    public int AmountLikes {
        get { return (_data != null) ? _data.hifive_count : 0; }
        set { _data.hifive_count += value; }
    }

    [HideInInspector]
    public string Rating {
        // Built from total_comments, not from a rating value. For example, 7 comments give "(7)".
        get { return (_data != null) ? string.Format("({0})", _data.total_comments) : "(0)"; }
    }
    public int IsAssigned {
        get { return (_data != null) ? -1 : -1; }
    }
    public int Status {
        get { return (_data != null) ? -1 : -1; }
    }
    public string Creator {
        // The username, a comma, then the localized text for the creator_role key.
        get { return (_data != null) ? _data.creator_username + ", " + Localization.Get(_data.creator_role) : string.Empty; }
    }
    public int Views
    {
        get { return (_data != null) ? _data.views : 0; }
    }




    /// <summary>
    /// For guests the assign, high-five and comments buttons are greyed to (124,124,124) and lose
    /// their colliders, so clicks on them do nothing. The comments button is also put into its
    /// UIButton disabled state.
    /// </summary>
    void Start()
    {

        if(Midelio.Singleton<InformationController>.Instance.isGuest)
        {
            AssignButton.GetComponent<BoxCollider>().enabled = false;
            AssignButton.GetComponent<UI2DSprite>().color = new Color32(124, 124, 124, 255);

            HighFiveButton.GetComponent<BoxCollider>().enabled = false;
            HighFiveButton.GetComponent<UI2DSprite>().color = new Color32(124, 124, 124, 255);

            CommentsButton.GetComponent<BoxCollider>().enabled = false;
            CommentsButton.GetComponent<UIButton>().disabledColor = new Color32(124, 124, 124, 255);
            CommentsButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
            CommentsButton.GetComponent<UIButton>().isEnabled = false;
        }


    }

    /// <summary>
    /// Subscribes on enable and unsubscribes in OnDisable, so a hidden card or one destroyed by
    /// DeleteCallback stops receiving assignment and reflection events.
    /// </summary>
    void OnEnable () {
        GameEvents.OnLOAssigned += LOAssigned;
        GameEvents.OnReflectionSubmitted += ReflectionSubmitted;
	}

    void OnDisable()
    {
        GameEvents.OnLOAssigned -= LOAssigned;
        GameEvents.OnReflectionSubmitted -= ReflectionSubmitted;
    }

    private void ReflectionSubmitted(uint id)
    {
        // Every enabled card gets the event, so the id check keeps the count to the matching card.
        if (_data.id == id)
            _data.total_comments += 1;
    }

    /// <summary>
    /// When the id matches, the card switches to the assigned layout. It keeps the due date, the
    /// message and the current user's name as assigner, so Due, Message and Assigner read correctly
    /// at once.
    /// </summary>
    void LOAssigned(uint id, string date, string msg)
    {
        if (_data.id == id)
        {
            _data.is_assigned = true;

            // A second argument of 0 selects the Assigned sprite.
            ApplyAssignmentStatus(_data.is_assigned, 0);
            AssignedPanel.SetActive(true);
            OthersGame.SetActive(false);
            MyGame.SetActive(false);
            _data.due_date = date;
            _data.message = msg;
            _data.assigned_by = Globals.GetUsername();
        }
    }

    public void OpenDeletePopup()
    {
        // The popup is moved to the world origin before it is shown.
        DeletePopup.transform.position = Vector3.zero;
        DeletePopup.SetActive(true);
    }

    public void OpenSubmitPopup()
    {
        SubmitPopup.transform.position = Vector3.zero;
        SubmitPopup.SetActive(true);
    }

    public void CloseSubmitPopup()
    {
        SubmitPopup.SetActive(false);

        // The flag is cleared before ToggleLanding runs, so a second close does not toggle the
        // list again.
        if (shouldReloadOnClose)
        {
            shouldReloadOnClose = false;
            parentGameListController.ToggleLanding();
        }
    }

    Gamelist_Controller parentGameListController;
    /// <summary>
    /// Stores the record and both controllers first, because later handlers rely on them.
    /// ApplyStatus runs before ApplyAssignmentStatus, and statuses "3" and "4" make AssignStatus
    /// visible.
    /// </summary>
    public void SetGameData(SearchGameData value, CreateGameController gameController, Gamelist_Controller gameList){
        parentGameListController = gameList;
        _data = value;
        _createGame = gameController;

        ApplyStatus(value.status);
        ApplyAssignmentStatus(value.is_assigned, 0);
        Id = value.id.ToString();

        // Exactly one panel is activated here. With Search.AllGames false the card shows MyGame;
        // otherwise it shows OthersGame when unassigned and AssignedPanel when assigned.
        if (!InformationController.Search.AllGames) {
            MyGame.SetActive(true);
        }
        else if (!_data.is_assigned)
        {
            Debug.Log("!_data = " + !_data.is_assigned);
            OthersGame.SetActive(true); 
        }
        else
        {
            AssignedPanel.SetActive(true);
        }

       

        // A null or empty URL skips that download. The two downloads run side by side and write to
        // different targets.
        if (!string.IsNullOrEmpty(_data.resource_image))
        {
            StartCoroutine(LoadImage(_data.resource_image, true));
        }
        if (!string.IsNullOrEmpty(_data.creator_avatar))
        {
            StartCoroutine(LoadImage(_data.creator_avatar, false));
        }

        // Only a title equal to that exact literal shows the VR icon.
        if (_data.title == "vr_test")
            VrIcon.SetActive(true);

        _currentHighFiveStatus = _data.user_hifive;
        _highFiveCount = _data.hifive_count;

        // The server field is a string here, and only the exact text "true" counts as high-fived.
        // Any other value, including null, shows the not-liked sprite.
        if (_data.user_hifive == "true")
        {
            _HighFived = true;
        }
        else
        {
            _HighFived = false;
        }

        SetUpHighFiveDisplay();

    }

    public GameObject AssignPanel;
    public GameObject Rating_Panel;

    public void OpenSettings(){
        // Hands the record and this card's GameObject to CreateGameController for editing.
        _createGame.EditGame(_data, gameObject);
    }

    private void ApplyAssignmentStatus(bool isAssigned, int assignmentStatus = 0)
    {

        // Any value of assignmentStatus other than 0 or 1 on an assigned game leaves the last sprite
        // in place.
        if (!isAssigned)
        {
            AssignStatus.sprite2D = Assign;
        }
        else if (isAssigned && assignmentStatus == 0)
        {
            AssignStatus.sprite2D = Assigned;
        }
        else if(isAssigned && assignmentStatus == 1)
        {
            AssignStatus.sprite2D = Completed;
        }

    }

	
    /// <summary>
    /// An unassigned game opens the assignment dialog; an assigned one starts playing.
    /// </summary>
    public void AssignAction()
    {
        if (_data.is_assigned == false)
        {
            ShowAssignPanel();
        }
        else
        {
            PlayGame();
        }
    }
    private void ShowAssignPanel()
    {
        // The dialog is created as a child of the object named "UI Root", and
        // Assignment_Controller receives this card's record.
        GameObject dialog = NGUITools.AddChild(GameObject.Find("UI Root"), AssignPanel);
        dialog.GetComponent<Assignment_Controller>().Load_AssignController(_data);
    }

    /// <summary>
    /// Fills floor(rating) stars and then sets the next one from the fractional part. Example: 3.6
    /// fills indices 0 to 2, and the 0.6 remainder makes index 3 half; 2.2 fills 0 and 1 and makes
    /// index 2 empty. A rating of 5 fills all five with no partial star. Stars after the partial
    /// one keep their old sprites.
    /// </summary>
    private void ApplyRating(float rating){
        int full = Mathf.FloorToInt(rating);
        // j stays at -1 when the rating is below 1, so the partial star then goes to index 0.
        int j = -1;
        for(int i = 0 ; i < full; i ++){
            Stars[i].sprite2D = FilledSprite;
            Stars2[i].sprite2D = FilledSprite;
            Stars3[i].sprite2D = FilledSprite;
            j = i;
        }
        if(full < 5){
            float diff = rating - full;
            if(diff < 0.5f){
                Stars[j + 1].sprite2D = EmptySprite;
                Stars2[j + 1].sprite2D = EmptySprite;
                Stars3[j + 1].sprite2D = EmptySprite;
            }
            else{
                Stars[j + 1].sprite2D = HalfSprite;
                Stars2[j + 1].sprite2D = HalfSprite;
                Stars3[j + 1].sprite2D = HalfSprite;
            }
        }
    }

    /// <summary>
    /// Maps the status text to the action sprite, the settings and delete buttons and the
    /// visibility of the assignment marker. A value outside "1" to "6" only logs and leaves every
    /// sprite as it was.
    /// </summary>
    public void ApplyStatus(string status){
		_status = status;
		switch(_status){
		case "1":
			CurrentStatus = Localization.Get("prefab_gamecard_submit");
			ActionButton.sprite2D = SubmitButton;
			SettingsButton.sprite2D = Settings_Enabled;
			SettingsButton.GetComponent<BoxCollider>().enabled = true;
			DeleteButton.sprite2D = Delete_Enabled;
			DeleteButton.GetComponent<BoxCollider>().enabled = true;

			AssignStatus.gameObject.SetActive(false);
			break;
		// The only status that disables settings and delete, turning off both the sprite and the
		// collider.
		case "2":
			CurrentStatus = Localization.Get("prefab_gamecard_pending");
			ActionButton.sprite2D = PendingButton;
			SettingsButton.sprite2D = Settings_Disabled;
			SettingsButton.GetComponent<BoxCollider>().enabled = false;
			DeleteButton.sprite2D = Delete_Disabled;
			DeleteButton.GetComponent<BoxCollider>().enabled = false;
			AssignStatus.gameObject.SetActive(false);
			break;
		// Cases "3" and "4" set identical state.
		case "3":
			CurrentStatus = Localization.Get("prefab_gamecard_published");
			ActionButton.sprite2D = PublishedButton;
			SettingsButton.sprite2D = Settings_Enabled;
			SettingsButton.GetComponent<BoxCollider>().enabled = true;
			DeleteButton.sprite2D = Delete_Enabled;
			DeleteButton.GetComponent<BoxCollider>().enabled = true;
                AssignStatus.gameObject.SetActive(true);
			break;
		case "4":
			CurrentStatus = Localization.Get("prefab_gamecard_published");
			ActionButton.sprite2D = PublishedButton;
			SettingsButton.sprite2D = Settings_Enabled;
			SettingsButton.GetComponent<BoxCollider>().enabled = true;
			DeleteButton.sprite2D = Delete_Enabled;
			DeleteButton.GetComponent<BoxCollider>().enabled = true;
                AssignStatus.gameObject.SetActive(true);
			break;
		case "5":
			CurrentStatus = Localization.Get("prefab_gamecard_submit");
			ActionButton.sprite2D = SubmitButton;
			SettingsButton.sprite2D = Settings_Enabled;
			SettingsButton.GetComponent<BoxCollider>().enabled = true;
			DeleteButton.sprite2D = Delete_Enabled;
			DeleteButton.GetComponent<BoxCollider>().enabled = true;
			AssignStatus.gameObject.SetActive(false);
			break;
		// Uses the submit text but the pending button sprite, while keeping settings and delete
		// enabled.
		case "6":
			CurrentStatus = Localization.Get("prefab_gamecard_submit");
			ActionButton.sprite2D = PendingButton;
			SettingsButton.sprite2D = Settings_Enabled;
			SettingsButton.GetComponent<BoxCollider>().enabled = true;
			DeleteButton.sprite2D = Delete_Enabled;
			DeleteButton.GetComponent<BoxCollider>().enabled = true;
			AssignStatus.gameObject.SetActive(false);
			break;
		default:
			Debug.Log("status value is out of defined range o 1-6");
			break;
		}
	}
	
	/// <summary>
	/// Yields until the download finishes. On success it builds a sprite from the whole texture
	/// with a centred pivot, sending the game image to GameImage and the avatar to the CreatorIcon
	/// field. ResizeIcon runs after either download.
	/// </summary>
	IEnumerator LoadImage(string url, bool isGame){
		WWW www = new WWW(url);
		yield return www;
		if (www.isDone && www.error == null) {
            var img = www.texture;
            if (isGame)
            {
                GameImage.sprite2D = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                CreatorIcon = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f)); 
            }
		    ResizeIcon(); 
		} else {
			Debug.Log("We had a problem: " + www.text + "|" + www.error);
		}
	}

    /// <summary>
    /// Free aspect plus MakePixelPerfect sizes the widget to the texture's native size. Then the
    /// height is set to 475 and the width follows the aspect. If the width passes 900, it is
    /// clamped to 900 and the height follows. Example: a 1000x500 texture becomes 950x475, which
    /// exceeds 900, so it ends as 900x450.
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

    public void PlayGame(){
        OnClick();
    }
	
	/// <summary>
	/// Statuses "1" and "6" branch on the user's access type. Every other status just opens the
	/// submit popup.
	/// </summary>
	public void PendingAction(){
        Debug.Log("Pending action occured");
		if( _status == "1" || _status == "6"){
            string type = Midelio.Singleton<InformationController>.Instance.access;
            Debug.Log("access = "+ Midelio.Singleton<InformationController>.Instance.access);
            if (type == "student")
            {
                // send to approver
                CreateApprovalList();
            }
            else
            {
                // The status request is sent before the popup opens, and the flag makes closing
                // the popup reload the parent list.
                SendChangeStatusResource(6);
                shouldReloadOnClose = true;
                OpenSubmitPopup();
            }
		}

        else
        {
            OpenSubmitPopup();
        }
    }

    /// <summary>
    /// Passes both the record and this card to SubmitGameController, so the panel can call back
    /// into the card.
    /// </summary>
    private void CreateApprovalList()
    {
        GameObject dialog = NGUITools.AddChild(GameObject.Find("UI Root"), SubmitPanel);
        Debug.Log("lets create the aproverlist!");
        dialog.GetComponent<SubmitGameController>().LoadSubmitGamePanel(_data, this);

    }

    /// <summary>
    /// Shows the spinner, which the callback hides. The request carries the method name, the game
    /// id and the status value.
    /// </summary>
    public void SendChangeStatusResource(int statusValueToUse)
    {
        GameEvents.ShowSpinner(true);
        Debug.Log("Sending change status resource = ");

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_CSR);
        data.Add(WebKeys.GAME_ID, _data.id);
        data.Add(WebKeys.STATUS, statusValueToUse);
        var request = WebAPI.Instance.Request(data, ChangeStatusResourceCallback);

    }



    /// <summary>
    /// On a token failure the spinner stays up and a new request is sent, and that request's
    /// callback hides the spinner.
    /// </summary>
    IEnumerator ChangeStatusResourceCallback(WWW response)
    {
        yield return response;
        if (WebAPI.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            SendChangeStatusResource(6);
            yield break;
        }
        Debug.Log("ChangeStatusResourceCallback = " + response.text);
        GameEvents.ShowSpinner(false);


    }


    /// <summary>
    /// The callback opens the approval panel once the server has answered.
    /// </summary>
    public void GetApproverList(){

        GameEvents.ShowSpinner(true);
        Debug.Log("Get Approver list = ");

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_APPROVER_LIST);
        data.Add(WebKeys.GAME_ID, _data.id);
        var request = WebAPI.Instance.Request(data, ApproverListCallback);
     
    }

	IEnumerator ApproverListCallback( WWW response ){
        Debug.Log("Approver list callback received");
        
		// The spinner is hidden before the token check, and a retry through GetApproverList shows
		// it again.
		yield return response;
        Debug.Log("Approver list callback = "+response.text);
        GameEvents.ShowSpinner(false);
        if (WebAPI.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            GetApproverList();
            yield break;
        }

        CreateApprovalList();

	}

	
	/// <summary>
	/// Logs the reply text when there is no error, otherwise the error.
	/// </summary>
	IEnumerator SubmitCallback( WWW request ){
		yield return request;
		if (request == null)
			yield break;
		if(request.error == null){
            Debug.Log(request.text);
        } else {
            Debug.Log(request.error);
        }
    }

    public void High5()
    {
        GameEvents.ShowSpinner(true);
        SubmitHigh5();
    }

    /// <summary>
    /// Sends only the game id. The reply is not parsed; High5Callback fetches the game info to
    /// learn the new count and state.
    /// </summary>
    public void SubmitHigh5() {
        GameEvents.ShowSpinner(true);
        Debug.Log("Submitting Highfive started with user = " + _data.user);
        
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_HIFIVE);
        data.Add(WebKeys.GAME_ID, _data.id);

        var request = WebAPI.Instance.Request(data, High5Callback);
    }

	
    IEnumerator High5Callback( WWW response ){
        yield return response;
        GameEvents.ShowSpinner(false);
        if (WebAPI.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            SubmitHigh5();
            yield break;
        }
        // Reloads the game info so the count and the liked sprite follow the server.
        GetGameData();

	}

    /// <summary>
    /// Every entry in High5Renders gets the same sprite, chosen by _HighFived.
    /// </summary>
    public void SetUpHighFiveDisplay() {
        if(_HighFived){
            foreach(UI2DSprite hifive in High5Renders){
                hifive.sprite2D = Liked;
                }
        }
        else{
            foreach(UI2DSprite hifive in High5Renders){
                hifive.sprite2D = NotLiked;
            }
        }
    }

    /// <summary>
    /// RateController receives the game id and false.
    /// </summary>
    public void OpenRatingPanel()
    {
        GameObject dialog = NGUITools.AddChild(GameObject.Find("UI Root"), Rating_Panel);
        dialog.GetComponent<RateController>().LoadReflectionPanel(_data.id, false);

    }



    /// <summary>
    /// Guests get no panel. Only the Assigned variant below lacks this guest check.
    /// </summary>
    public void OpenCommentsPanelMine()
    {

        if(!Midelio.Singleton<InformationController>.Instance.isGuest)
        {
            OpenRatingPanel();
            Debug.Log("add Mine comments panel requested");
        }

    }



    public void OpenCommentsPanelOther()
    {

        if (!Midelio.Singleton<InformationController>.Instance.isGuest)
        {
            OpenRatingPanel();
            Debug.Log("add Other comments panel requested");
        }

    }

    public void OpenCommentsPanelAssigned()
    {

        OpenRatingPanel();
        Debug.Log("add Assigned comments panel requested");

    }

	
	/// <summary>
	/// The game id is stored in Globals first, and then the asynchronous load of the named scene
	/// starts.
	/// </summary>
	void OnClick(){
        Globals.SetGameID(_data.id);
        StartCoroutine(GameUtils.LoadGameAsync("04_Game"));
    }

    /// <summary>
    /// Request reports with a bool whether the request went out. A false result hides the spinner
    /// here.
    /// </summary>
    public void DeleteGame()
    {
        GameEvents.ShowSpinner(true);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(WebKeys.METHOD_NAME, WebValues.METHOD_DELETE_LO);
        data.Add(WebKeys.GAME_ID, _data.id.ToString());
        bool success = WebAPI.Instance.Request(data, DeleteCallback);

        if (success == true)
            Debug.Log("Success going up!");
        else
        {
            GameEvents.ShowSpinner(false);
            Debug.Log("no success going up! D:");
        }
    }

    IEnumerator DeleteCallback(WWW request)
    {
        yield return request;
        if (request == null)
            yield break;
        Debug.Log(request.text);
        // A reply that does not contain "None" logs the error; after the token check below it
        // keeps the card, since the game was not deleted.
        if (!request.text.Contains("None"))
        {
            Debug.Log(request.error);
        }

        if (WebAPI.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            DeleteGame();
            yield break;
        }

        if (!request.text.Contains("None"))
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }

        // The enclosing table is found before the card is destroyed, then told to reposition so
        // the remaining cards are laid out again.
        UITable grid = NGUITools.FindInParents<UITable>(gameObject);
        NGUITools.Destroy(gameObject);
        if (grid != null)
        {
            grid.repositionNow = true;
            grid.Reposition();
        }
        GameEvents.ShowSpinner(false);

    }

    /// <summary>
    /// Logs the reply text and does nothing more.
    /// </summary>
    IEnumerator HitCallback(WWW request)
    {
        yield return request;
        if (request == null)
            yield break;
        Debug.Log(request.text);

    }




    /// <summary>
    /// Shows the spinner, which GameDataCallback hides, and asks for the game's info by id.
    /// </summary>
    public void GetGameData()
    {

        GameEvents.ShowSpinner(true);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GAME_INFO);
        data.Add(WebKeys.GAME_ID, _data.id);
        var request = WebAPI.Instance.Request(data, GameDataCallback);

    }

    IEnumerator GameDataCallback(WWW response)
    {
        
        yield return response;
        GameEvents.ShowSpinner(false);
        if (WebAPI.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            GetGameData();
            yield break;
        }
        Debug.Log("Game data Response text =  " + response.text);
        // MiniJSON returns the reply as a dictionary. The count goes through ToString and TryParse
        // because MiniJSON gives integers as long. A failed parse keeps the old count.
        Dictionary<string, object> dictionaryRoot = (Dictionary<string, object>)Json.Deserialize(response.text);
        string hiFiveCount = dictionaryRoot["hifive_count"].ToString();
        int hifiveCountInt;
        if (int.TryParse(hiFiveCount, out hifiveCountInt))
        {
            _data.hifive_count = hifiveCountInt;
        }
        else
        {
            Debug.Log("Not a valid int");
        }

        // The cast needs user_hifive to be a JSON boolean in the reply, unlike the string form
        // SetGameData reads.
        _HighFived = (bool)dictionaryRoot["user_hifive"];
        SetUpHighFiveDisplay();
    }

}
