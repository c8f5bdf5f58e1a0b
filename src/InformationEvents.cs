/*
 * Static hub for class-and-kids, children and approver notifications. Each method logs a message
 * and then invokes its Action. Both the log and the invoke sit inside a null check, so with no
 * subscriber nothing is logged or raised. Approvers have only a success event here.
 */
using UnityEngine;

public static class InformationEvents
{
	public static System.Action OnRequestClassesAndKids;
	public static void RequestClassesAndKids()
	{
		if (OnRequestClassesAndKids != null)
		{
			Debug.Log ("Requesting class and kids!");
			// Invoking a multicast Action calls handlers in subscription order; an exception in
			// one stops the rest.
			OnRequestClassesAndKids();
		}
	}

	public static System.Action OnRequestClassesAndKidsFailed;
	public static void RequestClassesAndKidsFailed()
	{
		if (OnRequestClassesAndKidsFailed != null)
		{
			Debug.Log ("Requesting class and kids failed!");
			OnRequestClassesAndKidsFailed();
		}
	}

	public static System.Action OnRequestClassesAndKidsSucceeded;
	public static void RequestClassesAndKidsSucceeded()
	{
		if (OnRequestClassesAndKidsSucceeded != null)
		{
			Debug.Log ("Requesting class and kids Succeeded!");
			OnRequestClassesAndKidsSucceeded();
		}
	}

	public static System.Action OnRequestChildren;
	public static void RequestChildren()
	{
		if (OnRequestChildren != null)
		{
			Debug.Log ("Requesting kids!");
			// Subscribers run synchronously inside this call.
			OnRequestChildren();
		}
	}


	public static System.Action OnRequestChildrenFailed;
	public static void RequestChildrenFailed()
	{
		if (OnRequestChildrenFailed != null)
		{
			Debug.Log ("Requesting kids failed!");
			OnRequestChildrenFailed();
		}
	}


	public static System.Action OnRequestChildrenSucceeded;
	public static void RequestChildrenSucceeded()
	{
		if (OnRequestChildrenSucceeded != null)
		{
			Debug.Log ("Requesting kids succeeded!");
			OnRequestChildrenSucceeded();
		}
	}




	public static System.Action OnGetApproversSucceeded;
	public static void GetApproversSucceeded()
	{
		if (OnGetApproversSucceeded != null)
		{
			Debug.Log ("Get Approvers succeeded!");
			OnGetApproversSucceeded ();
		}
	}
}
