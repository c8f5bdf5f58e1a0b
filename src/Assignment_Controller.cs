/*
 * Drives a screen that assigns one game, given to Load_AssignController, to chosen users with a
 * message and a due date. What it shows depends on InformationController.Instance.access. Parents
 * trigger a request for their children, and closing the class picker loads that class's students.
 * Both paths end in LoadKidsFromaClass, which fills KidsGrid with selectable items. AssignLO
 * collects the checked ids and the picked date and sends them through WebAPI. AssignCallback then
 * resends after a token failure, closes the screen, or shows the error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using Midelio;

public class Assignment_Controller : MonoBehaviour
{
    /// <summary>
    /// Outer table, laid out again after the shown sections or the kid list change size.
    /// </summary>
    public UITable Assign_Table;
    /// <summary>
    /// When on, adds the current user's id to the sent list and makes AssignCallback raise
    /// GameEvents.LOAssigned.
    /// </summary>
    public UIToggle AssignToMyself;
    public UIGrid ClassesGrid;
    public UIGrid KidsGrid;
    public UIScrollView ScrollView;
    public GameObject SelectItem_Prefab;
    public UIInput TitleInput;
    public ClassScrollpicker SelectClass;
    /// <summary>
    /// Its ValueDate text goes through ReplaceMonthForNumber before it is sent.
    /// </summary>
    public OpenScrollpicker DatePicker;

    public string GameName;
    /// <summary>
    /// Text of the last error, written by ShowErrorMessage as the fade-in starts.
    /// </summary>
    public string ErrorMessage;
    public TweenAlpha ErrorMessageTween;

    #region Private Fields

    /// <summary>
    /// Game being assigned; its id is sent as the resource id and raised with LOAssigned. Null
    /// until Load_AssignController runs.
    /// </summary>
    private SearchGameData _data;
    /// <summary>
    /// Due date exactly as sent, kept so AssignCallback reports the same value.
    /// </summary>
    private string _due;
    /// <summary>
    /// Class whose students are loaded. ClassSelected compares against it so picking the same class
    /// again does not reload. Null until the first pick.
    /// </summary>
    private ClassData _cd;
    /// <summary>
    /// Flipped only by SelectAll, not by items toggled one at a time.
    /// </summary>
    private bool _allSelected = false;

    #endregion

    #region Classes

    #endregion

    #region Boilerplate Functions

    /// <summary>
    /// The event is shared by scrollpickers and is heard only while this screen is active.
    /// ClassSelected reads SelectClass on each close, which is why it compares ids before
    /// reloading.
    /// </summary>
    private void OnEnable()
    {
        GameEvents.OnScrollpickerClosed += ClassSelected;
    }

    private void OnDisable()
    {
        GameEvents.OnScrollpickerClosed -= ClassSelected;
    }

    #endregion

    #region Events

    #endregion

    #region UI Functions

    /// <summary>
    /// If the picked id differs from _cd, clears and refills KidsGrid. Closing the picker again on
    /// the same class keeps the items and their checked states. The spinner turned on here is
    /// turned off at the end of LoadKidsFromaClass.
    /// </summary>
    private void ClassSelected()
    {
        ClassData selected = SelectClass.GetValue();

        if (_cd == null || _cd.id != selected.id)
        {
            _cd = selected;
            GameEvents.ShowSpinner(true);
            StartCoroutine(LoadKidsFromaClass(selected));
        }
    }

    /// <summary>
    /// Fades the error in and schedules HideErrorMessage after 5 seconds. Invoke finds that method
    /// by its name string, so renaming it stops the fade-out. Also turns off the spinner, since it
    /// is reached when a request ends in error.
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

    /// <summary>
    /// Presets the date picker to today, with the month as the 'MMM' abbreviation, which
    /// ReplaceMonthForNumber later turns back into a number. For parents it starts the children
    /// request, whose reply fills KidsGrid; teachers fill it by picking a class.
    /// </summary>
    public void Load_AssignController(SearchGameData data)
    {
        _data = data;
        GameName = data.title;
        string access = InformationController.Instance.access;

        if (access == "parent")
        {
            GameEvents.ShowSpinner(true);
            GetChildern();
        }

        UpdateUI(access);
        DatePicker.SetValueForDate(DateTime.Now.Day.ToString(), DateTime.Now.ToString("MMM"), DateTime.Now.Year.ToString());
    }

    /// <summary>
    /// Only hides the screen; the loaded kid items stay until the next load replaces them.
    /// </summary>
    public void Back()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only ever shows elements, never hides them, so anything shown by an earlier load stays
    /// visible.
    /// </summary>
    private void UpdateUI(string access)
    {
        if (access == "parent")
        {
            AssignToMyself.gameObject.SetActive(true);
        }
        else if (access == "teacher" || access == "class")
        {
            AssignToMyself.gameObject.SetActive(true);
            SelectClass.gameObject.SetActive(true);
        }

        Assign_Table.Reposition();
    }

    /// <summary>
    /// Keeps the child named 'all' across reloads. Destroy takes effect at the end of the frame, so
    /// the old children still exist during this frame.
    /// </summary>
    private void DeleteOldEntries(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (child.gameObject.name != "all")
            {
                Destroy(child.gameObject);
            }
        }
    }

    #endregion

    #region Logic/Model Functions

    /// <summary>
    /// The reply goes to ParentCallback, and the spinner ends in LoadKidsFromaClass. When Request
    /// returns false, the spinner is turned off here instead.
    /// </summary>
    private void GetChildern()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_KIDS);

        bool checkConnection = WebAPI.Instance.Request(dict, ParentCallback);

        if (!checkConnection)
        {
            GameEvents.ShowSpinner(false);
        }
    }

    /// <summary>
    /// Sends the game id, the ids from FetchKidsIds, the message and the date with a numeric month.
    /// AssignCallback calls this again after a token failure, so each call rebuilds the request
    /// from the current UI.
    /// </summary>
    public void AssignLO()
    {
        GameEvents.ShowSpinner(true);

        // Kept for AssignCallback. A month name that is not matched makes this an empty string.
        _due = ReplaceMonthForNumber(DatePicker.ValueDate);

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(WebKeys.METHOD_NAME, WebValues.METHOD_ASSIGN_LO);
        dict.Add(WebKeys.RESOURCE_ID, _data.id);
        dict.Add(WebKeys.USER_IDS, FetchKidsIds());
        dict.Add(WebKeys.MESSAGE, TitleInput.value);
        dict.Add(WebKeys.DATE, _due);

        bool checkConnection = WebAPI.Instance.Request(dict, AssignCallback);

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

    /// <summary>
    /// Builds the comma-separated id list by role. Teacher or class and parent walk KidsGrid for
    /// checked items, then add the own id if AssignToMyself is on. A student sends only the own id,
    /// and any other role gets an empty string. A comma is added only to a non-empty list, so
    /// checked kids 12 and 15 plus own id 3 give '12,15,3'.
    /// </summary>
    private string FetchKidsIds()
    {
        string list = string.Empty;
        string access = InformationController.Instance.access;

        if (access == "teacher" || access == "class")
        {
            for (int i = 0; i < KidsGrid.transform.childCount; i++)
            {
                Transform kid = KidsGrid.transform.GetChild(i);
                Assign_SelectItem item = kid.GetComponent<Assign_SelectItem>();

                // Grid children without the item component are skipped.
                if (item != null)
                {
                    if (item.IsSelected.value)
                    {
                        if (!string.IsNullOrEmpty(list))
                        {
                            list += ",";
                        }
                        list += item.IsSelectedKid().ToString();
                    }
                }
            }

            if (AssignToMyself.value)
            {
                if (!string.IsNullOrEmpty(list))
                {
                    list += ",";
                }
                list += Globals.GetUserID().ToString();
            }
        }
        else if (access == "student")
        {
            if (!string.IsNullOrEmpty(list))
            {
                list += ",";
            }
            list += Globals.GetUserID().ToString();
        }
        else if (access == "parent")
        {
            for (int i = 0; i < KidsGrid.transform.childCount; i++)
            {
                Transform kid = KidsGrid.transform.GetChild(i);
                Assign_SelectItem item = kid.GetComponent<Assign_SelectItem>();

                if (item != null)
                {
                    if (item.IsSelected.value)
                    {
                        if (!string.IsNullOrEmpty(list))
                        {
                            list += ",";
                        }
                        list += item.IsSelectedKid();
                    }
                }
            }

            if (AssignToMyself.value)
            {
                if (!string.IsNullOrEmpty(list))
                {
                    list += ",";
                }
                list += Globals.GetUserID();
            }
        }
        else
        {
            if (AssignToMyself.value)
            {
                if (!string.IsNullOrEmpty(list))
                {
                    list += ",";
                }
            }
        }

        return list;
    }

    #endregion

    #region Network Methods & Callbacks

    /// <summary>
    /// Handles the assign reply. An expired token resends the whole request; a game already
    /// assigned just closes the screen; any other error is shown.
    /// </summary>
    private IEnumerator AssignCallback(WWW request)
    {
        // Resumes once the reply or a network error has arrived.
        yield return request;

        if (request == null)
        {
            yield break;
        }

        if (!request.text.Contains("None"))
        {
            Debug.Log(request.error);
        }

        // Checked before the error branches so an expired token resends through AssignLO; the
        // spinner stays on for the retry.
        if (WebAPI.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            AssignLO();
            yield break;
        }
        else if (request.text.Contains("already been assigned"))
        {
            GameEvents.ShowSpinner(false);
            Back();
            yield break;
        }
        else if (!string.IsNullOrEmpty(request.error))
        {
            // Any other failure keeps the screen open and shows the error.
            ShowErrorMessage(request.error);
            yield break;
        }

        // Depends only on the toggle, not the role. Passes the sent due date and the message still
        // in TitleInput.
        if (AssignToMyself.value)
        {
            GameEvents.LOAssigned(_data.id, _due, TitleInput.value);
        }
        GameEvents.ShowSpinner(false);
        Back();
    }

    /// <summary>
    /// Swaps the first matching month abbreviation for its number in the current language; any
    /// language but Spanish uses the English names. Returns empty for an empty date or an
    /// unmatched name.
    /// </summary>
    public string ReplaceMonthForNumber(string date)
    {
        if (string.IsNullOrEmpty(date))
        {
            return string.Empty;
        }

        if (Localization.language != "Spanish")
        {
            // Names are tried in month order and only the first one found is replaced, so '5 Mar'
            // becomes '5 03'. Contains is case-sensitive: 'mar' matches nothing and yields an
            // empty string.
            if (date.Contains("Jan")) { return date.Replace("Jan", "01"); }
            else if (date.Contains("Feb")) { return date.Replace("Feb", "02"); }
            else if (date.Contains("Mar")) { return date.Replace("Mar", "03"); }
            else if (date.Contains("Apr")) { return date.Replace("Apr", "04"); }
            else if (date.Contains("May")) { return date.Replace("May", "05"); }
            else if (date.Contains("Jun")) { return date.Replace("Jun", "06"); }
            else if (date.Contains("Jul")) { return date.Replace("Jul", "07"); }
            else if (date.Contains("Aug")) { return date.Replace("Aug", "08"); }
            else if (date.Contains("Sep")) { return date.Replace("Sep", "09"); }
            else if (date.Contains("Oct")) { return date.Replace("Oct", "10"); }
            else if (date.Contains("Nov")) { return date.Replace("Nov", "11"); }
            else if (date.Contains("Dec")) { return date.Replace("Dec", "12"); }
        }
        else if (Localization.language == "Spanish")
        {
            // Eight of these names (Feb, Mar, May, Jun, Jul, Sep, Oct, Nov) are the same as in the
            // English list.
            if (date.Contains("Ene")) { return date.Replace("Ene", "01"); }
            else if (date.Contains("Feb")) { return date.Replace("Feb", "02"); }
            else if (date.Contains("Mar")) { return date.Replace("Mar", "03"); }
            else if (date.Contains("Abr")) { return date.Replace("Abr", "04"); }
            else if (date.Contains("May")) { return date.Replace("May", "05"); }
            else if (date.Contains("Jun")) { return date.Replace("Jun", "06"); }
            else if (date.Contains("Jul")) { return date.Replace("Jul", "07"); }
            else if (date.Contains("Ago")) { return date.Replace("Ago", "08"); }
            else if (date.Contains("Sep")) { return date.Replace("Sep", "09"); }
            else if (date.Contains("Oct")) { return date.Replace("Oct", "10"); }
            else if (date.Contains("Nov")) { return date.Replace("Nov", "11"); }
            else if (date.Contains("Dic")) { return date.Replace("Dic", "12"); }
        }

        return string.Empty;
    }

    /// <summary>
    /// Handles the children reply. After a token failure it asks again through GetChildern.
    /// Otherwise the reply is read as a ClassData, so the children arrive in the same students form
    /// a class has. _cd is left unchanged.
    /// </summary>
    private IEnumerator ParentCallback(WWW request)
    {
        yield return request;

        if (WebAPI.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            GetChildern();
            yield break;
        }

        ClassData responseData = new ClassData();
        // FromJsonOverwrite fills only the fields present in the text; the others keep the new
        // instance's defaults.
        JsonUtility.FromJsonOverwrite(request.text, responseData);

        StartCoroutine(LoadKidsFromaClass(responseData));
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Clears the grid, adds one prefab item per student and lays the grid out. It waits 0.1
    /// seconds, past the end of this frame when the destroyed items are removed, before showing the
    /// grid and laying out the outer table. It ends the spinner for both the class path and the
    /// parent path.
    /// </summary>
    private IEnumerator LoadKidsFromaClass(ClassData data)
    {
        DeleteOldEntries(KidsGrid.transform);

        foreach (KidData kid in data.students)
        {
            GameObject student = NGUITools.AddChild(KidsGrid.gameObject, SelectItem_Prefab);
            student.GetComponent<Assign_SelectItem>().LoadSelectKid(kid);
        }

        KidsGrid.repositionNow = true;
        KidsGrid.Reposition();

        yield return new WaitForSeconds(0.1f);
        KidsGrid.gameObject.SetActive(true);
        Assign_Table.repositionNow = true;
        Assign_Table.Reposition();
        GameEvents.ShowSpinner(false);
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Sets every item to the opposite of the previous SelectAll result: the first call checks all,
    /// the second unchecks all, whatever was toggled by hand in between.
    /// </summary>
    public void SelectAll()
    {
        for (int i = 0; i < KidsGrid.transform.childCount; i++)
        {
            Transform kid = KidsGrid.transform.GetChild(i);
            Assign_SelectItem item = kid.GetComponent<Assign_SelectItem>();
            if (item != null)
            {
                item.IsSelected.value = !_allSelected;
            }
        }

        _allSelected = !_allSelected;
    }
    #endregion
}
