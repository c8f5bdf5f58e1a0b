/*
 * Lists the user groups a person can register as, in a one-column picker. Only groups whose
 * lowercased name is teacher, parent, maestro or padre are kept. OnGetGroups parses the reply,
 * selects the first kept name as Value0 and appends the column to toSend. GetSelectedValue matches
 * Value0 back to a group id without regard to case.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using System.Collections.Generic;

public class RegisterGroupScrollpicker : OpenScrollpickerWithRemoteData
{
    UserGroup[] m_AvailableGroups;

    public override void FetchRemoteData()
    {
        GameEvents.ShowSpinner(true);

        Dictionary<string, object> postObj = new Dictionary<string, object>();
        postObj.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GROUPS);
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

    private IEnumerator OnGetGroups(WWW response)
    {
        yield return response;

        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }
        // An error reply hides the spinner and leaves the picker empty.
        if (!string.IsNullOrEmpty(response.error))
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }

        m_AvailableGroups = GeniusJSON.FromJSON<UserGroup>(response.text);
        List<string> availableGroupNames = new List<string>();

        foreach (var grp in m_AvailableGroups)
        {
            // Names are compared lowercased, so "Teacher" and "TEACHER" are both kept.
            if (grp.name.ToLower() == "teacher" || grp.name.ToLower() == "parent" || grp.name.ToLower() == "maestro" || grp.name.ToLower() == "padre")
            {
                availableGroupNames.Add(grp.name);
            }
        }


        // The first kept group in reply order becomes the default selection.
        this.Value0 = availableGroupNames[0];

        toSend.Add(availableGroupNames);


        GameEvents.ShowSpinner(false);
    }

    /// <summary>
    /// Searches every group in the reply, not only the kept ones, comparing lowercased names. It
    /// returns 0 when nothing matches or no reply has been parsed.
    /// </summary>
    public uint GetSelectedValue()
    {
        if (m_AvailableGroups != null)
        {
            foreach (var grp in m_AvailableGroups)
            {
                if (grp.name.ToLower() == this.Value0.ToLower())
                {
                    return grp.id;
                }
            }
        }

        return 0;
    }
}
