/*
 * Static events for the start, success and failure of a token update and for a successful sign-in.
 * Each raise method invokes its Action only when the field is non-null, so raising with no
 * subscribers does nothing.
 */
using UnityEngine;
using System;

namespace SybeNex.Events
{
	public static class Net
	{
		/// <summary>
		/// These are public fields, not C# events, so any caller can invoke them directly or
		/// replace every subscriber by assigning with = instead of +=.
		/// </summary>
		public static Action OnJWTUpdateSuccess;
		public static Action OnJWTUpdateFailure;
		public static Action OnJWTUpdateStart;
		public static Action OnSuccessfulAuthentication;

		public static void JWTUpdateSuccess()
		{
			if(OnJWTUpdateSuccess != null)
				OnJWTUpdateSuccess();
		}
		
		public static void JWTUpdateFailure()
		{
			if(OnJWTUpdateFailure != null)
				OnJWTUpdateFailure();
		}
		
		public static void JWTUpdateStart()
		{
			if(OnJWTUpdateStart != null)
				OnJWTUpdateStart();
		}
		
		public static void SuccessfulAuthentication()
		{
			if(OnSuccessfulAuthentication != null)
				OnSuccessfulAuthentication();
		}
		
	}
}
