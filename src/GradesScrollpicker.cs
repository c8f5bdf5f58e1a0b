/*
 * Loads the grade list from the server into a one-column picker and maps grade names to ids in
 * both directions. FetchRemoteData posts the grades request. OnGetGroups parses the reply, records
 * each grade in gradesDict and gradesIDDict, selects the override's name or else the first grade,
 * and appends the names to toSend for the base OnClick. GetValue and GetNameForID read those maps
 * afterwards. setOverrideID takes effect only if it is called before the reply is handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;

public class GradesScrollpicker : OpenScrollpickerWithRemoteData
{
    public bool Subjects;

    UserGroup[] m_AvailableGroups;

    public override void FetchRemoteData()
    {
        GameEvents.ShowSpinner(true);

        Dictionary<string, object> postObj = new Dictionary<string, object>();
        postObj.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GRADES);
        bool isValidSend = GeniuSingleton<WebAPI>.Instance.Request(postObj, OnGetGroups);
        if (isValidSend)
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
    /// The null and error paths hide the spinner and load nothing. The token-failure path
    /// re-requests and leaves the spinner to the new request.
    /// </summary>
    private IEnumerator OnGetGroups(WWW response)
    {
        yield return response;
        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }

        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            this.FetchRemoteData();
            yield break;
        }

        if (!string.IsNullOrEmpty(response.error))
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }

        m_AvailableGroups = GeniusJSON.FromJSON<UserGroup>(response.text);
        List<string> availableGroupNames = new List<string>();
        foreach (var grp in m_AvailableGroups)
        {            
            availableGroupNames.Add(grp.name);
            // Names and ids are added without a duplicate check, so a repeated name or id in the
            // reply makes Add throw and ends the callback.
            gradesDict.Add(grp.name, grp.id.ToString());
            gradesIDDict.Add(grp.id.ToString(), grp.name);
        }
        
        // An override id that is not in the reply gives an empty Value0 from GetNameForID.
        if (!string.IsNullOrEmpty(overrideID))
        {
            this.Value0 = GetNameForID(overrideID);            
        }
        else if (availableGroupNames.Count > 0)
        {
            // The first grade is the value; an empty list leaves it unset.
            this.Value0 = availableGroupNames[0];
        }

        toSend.Add(availableGroupNames);
        GameEvents.ShowSpinner(false);
    }

    /// <summary>
    /// Returned by GetValue when Value0 is null or not a loaded name. It starts null.
    /// </summary>
    private string _valueId;
    Dictionary<string, string> gradesDict = new Dictionary<string, string>();
    Dictionary<string, string> subjectDict = new Dictionary<string, string>();
    Dictionary<string, string> gradesIDDict = new Dictionary<string, string>();
    Dictionary<string, string> subjectsIDDict = new Dictionary<string, string>();
    private string overrideID = string.Empty;

    /// <summary>
    /// Returns the grade id for the selected name; for example, a name loaded with id 4 gives "4".
    /// </summary>
    public string GetValue()
    {
        if (this.gradesDict != null && this.Value0 != null && this.gradesDict.ContainsKey(this.Value0))
        {
            return this.gradesDict[this.Value0];
        }

        return this._valueId;
    }

    /// <summary>
    /// Stores the label, and the id GetValue falls back to when the label is unknown.
    /// </summary>
    public void SetValue(string value, string valueId)
    {
        _valueId = valueId;
        this.Value0 = value;
    }

    void DisplayDebugMessage(string message)
    {
    }

	/// <summary>
	/// Read only by OnGetGroups, so it selects a grade only if set before the reply is handled.
	/// </summary>
	public void setOverrideID(string id)
	{
		overrideID = id;
	}
	
    /// <summary>
    /// Reverse lookup from grade id to name, or an empty string for an id not loaded.
    /// </summary>
    public string GetNameForID(string id)
    {
        if (this.gradesIDDict != null && this.gradesIDDict.ContainsKey(id))
        {
            return this.gradesIDDict[id];
        }
        return string.Empty;
    }
}
