/*
 * Broadcasts language-code changes to any subscribers; LanguageChanged is a no-op when nothing is
 * subscribed.
 */
using UnityEngine;
using System;

namespace SybeNex.Events
{
	public static class Language
	{
		public static Action<string> OnLanguageChanged;
		
		public struct LanguageType
		{
			public static readonly string English = "en";
			public static readonly string Spanish = "es";
		}
		
		public static void LanguageChanged(string lang)
		{
			if(OnLanguageChanged != null)
				OnLanguageChanged(lang);
		}
	}
}
