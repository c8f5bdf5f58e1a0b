/*
 * Singleton that fetches the user's classes and children from the web API when InformationEvents
 * asks for them, stores the parsed results in its fields, and reports success or failure back
 * through InformationEvents. Each request method builds a parameter dictionary with the method
 * name and hands a coroutine callback to WebAPI. The callback waits on the WWW, repeats the
 * request on token failure, and parses JSON on success. It also holds session state such as
 * isGuest, lastSearch and the static Search filter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;    
using SybeNex.Net;
using SybeNex.Models;
using SybeNex.Utility;
using System;

public class InformationController : Midelio.Singleton<InformationController> {

	
	/// <summary>
	/// Static, so one filter is shared by all code rather than tied to the singleton instance.
	/// </summary>
	public static SearchInformation Search = new SearchInformation();
	[System.Serializable]
	public class SearchInformation{
	  	public int CareerSet = 0;
        /// <summary>
        /// uint.MaxValue is the same unset marker Globals uses.
        /// </summary>
        public uint Grade = uint.MaxValue;
        public string Search;
        public uint Language = uint.MaxValue;
        public bool AllGames = true;
        public int OnlyAssigned = 0;
	}

    public string first_name;
	public string lastSearch;
	public string lastLogin;
	public List<ClassData> classes;
    public ClassData children = new ClassData();
    public UserInfo LoginData;
    private bool fetched = false;
	public bool isGuest = false;
    public string access = "Default None";

	/// <summary>
	/// Subscriptions made here are removed in OnDestroy, so the events never call a destroyed
	/// instance.
	/// </summary>
	public override void Awake ()
	{
		base.Awake();
		InformationEvents.OnRequestClassesAndKids += GetClassesAndKids;
		InformationEvents.OnRequestChildren += GetChildren;
		
        if (access == null)
            access = "Default None";

    }

	void OnDestroy ()
	{
		InformationEvents.OnRequestClassesAndKids -= GetClassesAndKids;
		InformationEvents.OnRequestChildren -= GetChildren;
	}

	#region Events ( requesting )

	public void GetClassesAndKids ()
	{
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_ClASSES);
        
        // When WebAPI reports the request was not sent, the spinner is hidden here.
        bool requested = WebAPI.Instance.Request(parameters, ClassesCallback);
        
        if (!requested)
        {
            GameEvents.ShowSpinner(false);
            return;
        }
    }

    public void GetChildren()
    {
        Debug.Log("Getting children!");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_KIDS);

        bool requested = WebAPI.Instance.Request(parameters, KidsCallback);

        if (!requested)
        {
            GameEvents.ShowSpinner(false);
            return;
        }
    }

    #endregion

    #region Response ( callbacks )

    IEnumerator ClassesCallback (WWW request)
	{
		// wait until the web call is canceled or the request is a success
		yield return request;

		// A null request counts as failure before its text is read.
		if( request == null )
		{
			InformationEvents.RequestClassesAndKidsFailed();
			yield break;
		}

		// On token failure the whole request is sent again and this callback ends without
		// reporting.
		if (WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			GetClassesAndKids();
			yield break;
		}

		if( string.IsNullOrEmpty( request.error ) )
		{
			// Replaces the classes list with the one parsed from a ClassListData wrapper, written
			// through the singleton instance.
			Midelio.Singleton<InformationController>.Instance.classes = JsonUtility.FromJson<ClassListData>(request.text).classes;
			InformationEvents.RequestClassesAndKidsSucceeded();
		}
		else
		{
			InformationEvents.RequestClassesAndKidsFailed();
		}
	}

   IEnumerator KidsCallback (WWW request)
	{
		// wait until the web call is canceled or the request is a success
		yield return request;

		if( request == null )
		{
			InformationEvents.RequestChildrenFailed();
			yield break;
		}

		if (WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			GetChildren();
			yield break;
		}

		if( string.IsNullOrEmpty( request.error ) )
		{
			// FromJsonOverwrite fills the existing children object in place, so references held
			// elsewhere see the new data, and fields absent from the JSON keep their old values.
			JsonUtility.FromJsonOverwrite(request.text, Midelio.Singleton<InformationController>.Instance.children);
            InformationEvents.RequestChildrenSucceeded();
        }
		else
		{
			InformationEvents.RequestChildrenFailed();
		}
	}
    #endregion
}
