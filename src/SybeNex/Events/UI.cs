/*
 * Static Action fields serve as app-wide notifications for the spinner, avatar URL, scroll picker,
 * reading benchmark, and kid and class changes. Each raise method below checks its field for null
 * before invoking it, so raising with no subscribers is harmless and needs no guard at the call
 * site.
 */
using UnityEngine;
using System;

namespace SybeNex.Events
{
	/// <summary>
	/// UI specific events that are not directly related to events stemming from node events should go here
	/// </summary>
	public static class UI
	{
		/// <summary>
		/// The bool and string arguments of the raise methods are forwarded unchanged, including
		/// null or empty strings.
		/// </summary>
		public static Action<bool> OnShowSpinner;
		public static Action<string> OnAvatarUrlUpdated;
		public static Action OnScrollpickerClosed;
		public static Action OnReadingBenchmarkChanged;
		public static Action OnKidAdded;
		public static Action OnKidCanceled;
		public static Action OnKidDeleted;
		public static Action OnClassAdded;
		
		public static void ShowSpinner(bool value)
		{
			if(OnShowSpinner != null)
				OnShowSpinner(value);
		}
		
		/// <summary>
		/// Only announces the URL; storing it is separate, and ValleRa.UpdateAvatarURL rejects
		/// empty URLs that this method still passes on.
		/// </summary>
		public static void AvatarUrlUpdated(string url)
		{
			if(OnAvatarUrlUpdated != null)
				OnAvatarUrlUpdated(url);
		}
		
		public static void ScrollpickerClosed()
		{
			if(OnScrollpickerClosed != null)
				OnScrollpickerClosed();
		}
		
		public static void ReadingBenchmarkChanged()
		{
			if(OnReadingBenchmarkChanged != null)
				OnReadingBenchmarkChanged();
		}
		
		
		/// <summary>
		/// The three kid notifications carry no data, so handlers must re-read whatever state they
		/// need.
		/// </summary>
		public static void KidAdded()
		{
			if(OnKidAdded != null)
				OnKidAdded();
		}
		
		public static void KidCanceled()
		{
			if(OnKidCanceled != null)
				OnKidCanceled();
		}
		
		public static void KidDeleted()
		{
			if(OnKidDeleted != null)
				OnKidDeleted();
		}
		
		public static void ClassAdded()
		{
			if(OnClassAdded != null)
				OnClassAdded();
		}
		
	}
}
