/*
 * Loads the server's grade-subject combinations into a one-column picker and maps each displayed
 * label back to its grade, subject and combination ids. FetchRemoteData shows the spinner and
 * posts the request. GradeCallback parses the reply, fills three lookup maps keyed by label or
 * combination id, and appends the labels as the picker column in the inherited toSend list.
 * Callers that want a preset choice call setGradeOverrideID before setSubjectOverrideID; if the
 * reply has not arrived yet, GradeCallback resolves the pair to a combination id and selects its
 * label. The Get*Value methods then turn the chosen label back into ids.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using System.Collections.Generic;

public class GradeSubjectScrollpicker : OpenScrollpickerWithRemoteData
{
    /// <summary>
    /// Localization key for the text shown as Value0 before any choice exists.
    /// </summary>
    public string StartingValue;
    public bool isSpanish;
    private UserGradeSubjects[] m_AvailableTypes;
    /// <summary>
    /// gradeDict maps label to grade id, subjectDict maps the same labels to subject id, and
    /// gradesubjectIDDict maps combination id back to label.
    /// </summary>
    Dictionary<string, string> gradeDict = new Dictionary<string, string>();
    Dictionary<string, string> subjectDict = new Dictionary<string, string>();
    Dictionary<string, string> gradesubjectIDDict = new Dictionary<string, string>();
    /// <summary>
    /// An empty string means no override. overrideID is the combination id whose row matched both
    /// the grade and subject overrides.
    /// </summary>
    private string overrideSubjectID = string.Empty;
    private string overrideGradeID = string.Empty;
    private string overrideID = string.Empty;
    /// <summary>
    /// Sets the placeholder only when Value0 is unset, then posts the request with GradeCallback as
    /// the reply handler. A refused send hides the spinner at once; otherwise the callback hides it
    /// after a parsed reply.
    /// </summary>
    public override void FetchRemoteData()
    {        
        if (this.Value0 == null)
        {
            this.Value0 = Localization.Get(StartingValue);
        }

        GameEvents.ShowSpinner(true);

        Dictionary<string, object> postObj = new Dictionary<string, object>();
        postObj.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GRADE_SUBJECTS);
        bool isValidSend = GeniuSingleton<WebAPI>.Instance.Request(postObj, GradeCallback);
        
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
    
    private IEnumerator GradeCallback(WWW request)
    {
        // Waits for the download to finish before its text is read.
        yield return request;

        if (request == null)
        {
            yield break;
        }

        // An expired token starts a fresh request whose own callback loads the data, and this one
        // stops.
        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            this.FetchRemoteData();
            yield break;
        }

        m_AvailableTypes = GeniusJSON.FromJSON<UserGradeSubjects>(request.text);
        List<string> gradesList = new List<string>();
        foreach (var type in m_AvailableTypes)
        {
            // The label is both the picker text and the key of both label maps. For example, grade
            // "2" with subject "Science" gives "2 Science".
            var dictKey = type.grade_name + " " + type.subject_name;
            // If two rows share a label, the first row's ids are kept. The label is still added to
            // the list again at the end of the loop.
            if (!gradeDict.ContainsKey(dictKey))
            {
                gradeDict.Add(dictKey, type.grade_id.ToString()); 
            }

            if (!subjectDict.ContainsKey(dictKey))
            {
                subjectDict.Add(dictKey, type.subject_id.ToString()); 
            }

            if (!gradesubjectIDDict.ContainsKey(type.id.ToString()))
            {
                gradesubjectIDDict.Add(type.id.ToString(), dictKey);
            }

            gradesList.Add(dictKey);

            // A row matches only when both overrides are set and equal its grade_id and
            // subject_id. A later match overwrites an earlier one.
            if (!string.IsNullOrEmpty(this.overrideGradeID) && !string.IsNullOrEmpty(this.overrideSubjectID))
            {
                if (this.overrideGradeID == type.grade_id.ToString() && this.overrideSubjectID == type.subject_id.ToString())
                {
                    this.overrideID = type.id.ToString();
                }
            }

            // FetchRemoteData has already set Value0 from StartingValue, so this first-row default
            // applies only if that lookup gave null.
            if (this.Value0 == null)
            {
                this.Value0 = dictKey;
            }
        }

        // An override found in this reply replaces the placeholder or default with the matching
        // label.
        if (!string.IsNullOrEmpty(this.overrideID))
        {
            this.Value0 = this.GetNameForID(this.overrideID);
        }

        // Appended as the single column that the base OnClick hands to the picker.
        this.toSend.Add(gradesList);

        GameEvents.ShowSpinner(false);
    }

    /// <summary>
    /// Fallback returned by the getters when Value0 is not a loaded label. It is "0" until SetValue
    /// replaces it.
    /// </summary>
    private string _valueId = "0";
    /// <summary>
    /// Returns the subject id for the current label, the same lookup GetSubjectValue does, or else
    /// the fallback id.
    /// </summary>
    public string GetValue()
    {
        if (this.subjectDict != null && this.subjectDict.ContainsKey(this.Value0))
        {
            return this.subjectDict[this.Value0];
        }
        return this._valueId;
    }

    public string GetSubjectValue()
    {
        if (this.subjectDict != null && this.subjectDict.ContainsKey(this.Value0))
        {
            return this.subjectDict[this.Value0];
        }
        return this._valueId;
    }

    /// <summary>
    /// Returns the grade id for the current label; for example "2 Science" gives that row's
    /// grade_id as text. An unknown label gives _valueId.
    /// </summary>
    public string GetGradeValue()
    {
        if (this.gradeDict != null && this.gradeDict.ContainsKey(this.Value0))
        {
            return this.gradeDict[this.Value0];
        }
        return this._valueId;
    }

    /// <summary>
    /// Stores the label, and the id the getters return when that label is not among the loaded
    /// ones.
    /// </summary>
    public void SetValue(string value, string valueId)
    {        
        _valueId = valueId;
        this.Value0 = value;
    }

    /// <summary>
    /// Maps a combination id to its label. Unknown ids, including any asked for before the reply,
    /// give an empty string.
    /// </summary>
    public string GetNameForID(string id)
    {
        if (this.gradesubjectIDDict != null && this.gradesubjectIDDict.ContainsKey(id))
        {
            return this.gradesubjectIDDict[id];
        }
        return string.Empty;
    }

    public void setSubjectOverrideID(string id)
    {
        this.overrideSubjectID = id;
        // Rows loaded by an earlier opening show the overridden grade and subject at once (the grade
        // override is set first); before the load, GradeCallback picks it.
        foreach (string key in this.gradeDict.Keys)
        {
            // Both label maps are filled with the same keys, so subjectDict has every key in
            // gradeDict. A later match overwrites an earlier one.
            if (this.gradeDict[key] == this.overrideGradeID && this.subjectDict[key] == id)
            {
                this.Value0 = key;
            }
        }
    }

    /// <summary>
    /// Only stores the id. The grade-subject pair is matched later by setSubjectOverrideID or
    /// GradeCallback.
    /// </summary>
    public void setGradeOverrideID(string id)
    {
        this.overrideGradeID = id;
    }
}
