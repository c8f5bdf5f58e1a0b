/*
 * Hides a button and, when enabled, sends an approver search for items of game "spellingbee" and
 * type "game". It shows the button only if the returned resource list is non-empty, storing its
 * size in Amount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Utility;
using SybeNex.Models;

public class AmountReviews : MonoBehaviour {

    [HideInInspector]
    public int Amount;

    public GameObject Button;

    void OnEnable()
    {
        Button.SetActive(false);
        Dictionary<string, object> parms = new Dictionary<string, object>();
        parms.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEARCH_APPROVER);
        parms.Add("game", "spellingbee");
        parms.Add("type", "game");
        GeniuSingleton<WebAPI>.Instance.Request(parms, GamesToReviewCallback);
    }

    /// <summary>
    /// A token failure restarts through OnEnable, which hides the button and resends the search. A
    /// reply with an error leaves Amount at its previous value and the button hidden. Otherwise,
    /// for example, 2 resources make Amount 2 and show the button.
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

        Debug.Log(request.text);
        if (request.error == null)
        {
            ResourcesListData resourceData = new ResourcesListData();
            resourceData = JsonUtility.FromJson<ResourcesListData>(request.text);
            Amount = resourceData.Resources.Count;
            if (Amount > 0)
            {
                Button.SetActive(true);
            }
        }
    }

}
