/*
 * Hides a button and asks the web API for the assignment list each time the object is enabled. It
 * shows the button again only when the parsed list has at least one entry, and keeps the count in
 * Amount.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Utility;

public class AmountAssigns : MonoBehaviour {

    [HideInInspector]
    public int Amount;

    public GameObject Button;

    void OnEnable()
    {
        Button.SetActive(false);
        Dictionary<string, object> parms = new Dictionary<string, object>();
        parms.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_ASSIGNMENTS);
        GeniuSingleton<WebAPI>.Instance.Request(parms, GamesToReviewCallback);
    }


    /// <summary>
    /// A token failure calls OnEnable again, which hides the button and resends the request before
    /// this run stops. A reply without error is parsed as an assignment list: 3 assignments set
    /// Amount to 3 and show the button, 0 keeps it hidden.
    /// </summary>
    private IEnumerator GamesToReviewCallback(UnityEngine.WWW request)
    {
        yield return request;

        if (request == null)
            yield break;

        //check for token failure
        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(request.text))
        {
            Debug.Log("Signature expired, retrying search game");
            OnEnable();
            yield break;
        }

        if (request.error == null)
        {
            Debug.Log(request.text);

            AssignmentListData _data = new AssignmentListData();
            _data = JsonUtility.FromJson<AssignmentListData>(request.text);
            Amount = _data.Assignments.Count;
            if (Amount > 0)
            {
                Button.SetActive(true);
            }
        }
    }

}
