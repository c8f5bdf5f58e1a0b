/*
 * Loads the grade-subject combinations from the server but keeps only rows with subject_id 1,
 * offering their labels as one picker column. GradeCallback fills mathDict (label to combination
 * id) and mathIDDict (the reverse), appends the labels to toSend, and then applies any override id
 * set beforehand. GetValue and GetNameForID translate between labels and combination ids once the
 * reply has been handled.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using System.Collections.Generic;

public class MathScrollpicker : OpenScrollpickerWithRemoteData
{
    private UserGradeSubjects[] m_AvailableTypes;
    Dictionary<string, string> mathDict = new Dictionary<string, string>();
    Dictionary<string, string> mathIDDict = new Dictionary<string, string>();
    /// <summary>
    /// overrideID is a combination id to select once the reply is in, and is empty for none.
    /// _valueId is the fallback id for GetValue.
    /// </summary>
    private string overrideID = string.Empty;
    private string _valueId = "0";
    /// <summary>
    /// Localization key for the text shown before a value exists.
    /// </summary>
    public string StartingValue;
    
    /// <summary>
    /// Sets the placeholder only when Value0 is unset, so a value already set survives a token
    /// retry. The spinner stays on until the callback ends, unless the send is refused.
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
        yield return request;

        if (request == null)
        {
            yield break;
        }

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
            // Rows with any other subject_id are skipped entirely, including from the reverse map.
            if (type.subject_id == 1)
            {
                var dictKey = type.grade_name + " " + type.subject_name;
                // Add throws on a repeated label or id among the kept rows, which ends the
                // callback before the spinner is hidden.
                mathDict.Add(dictKey, type.id.ToString());
                mathIDDict.Add(type.id.ToString(), dictKey);               
                gradesList.Add(dictKey);
            }            
        }

        this.toSend.Add(gradesList);

        // Applied after the maps are built, since GetNameForID needs mathIDDict. An id outside the
        // kept rows gives an empty Value0.
        if (!string.IsNullOrEmpty(this.overrideID))
        {            
            this.Value0 = GetNameForID(this.overrideID);
        }

        GameEvents.ShowSpinner(false);
    }

    /// <summary>
    /// Returns the combination id, not the subject id, for the current label. Otherwise it returns
    /// the id last given to SetValue, which is "0" by default.
    /// </summary>
    public string GetValue()
    {
        if (this.mathDict != null && this.mathDict.ContainsKey(this.Value0))
        {
            return this.mathDict[this.Value0];
        }
        return this._valueId;
    }

    public void SetValue(string value, string valueId)
    {
        _valueId = valueId;
        this.Value0 = value;
    }

    /// <summary>
    /// Reverse lookup from combination id to label, or an empty string when the id is not loaded.
    /// </summary>
    public string GetNameForID(string id)
    {
        if (this.mathIDDict != null && this.mathIDDict.ContainsKey(id))
        {
            return this.mathIDDict[id];
        }

        return string.Empty;
    }

    public void setOverrideID(string id)
    {
        overrideID = id;
    }
}
