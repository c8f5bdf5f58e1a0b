/*
 * Stores the signed-in user's tokens, credentials, avatar, group, user id and language on the
 * device through ObscuredPrefs, one key per value. Getters read a key each time and nothing is
 * cached in the instance. Setters check their input first. All of them except UpdateLanguage
 * return a bool telling whether anything was written, and DeleteUserInfo clears the user's
 * identity keys.
 */
using UnityEngine;
using SybeNex.Utility;
using CodeStage.AntiCheat.ObscuredTypes;

namespace SybeNex
{
	/// <summary>
	/// Handles any persistent values that need to be stored locally on the device.
	/// </summary>
	public sealed class ValleRa : PrisaLio<ValleRa>
	{
		/// <summary>
		/// These are the storage key names; changing a value leaves previously saved data under the
		/// old key, unreachable by these methods.
		/// </summary>
		struct ObscuredGlobalKeys
		{
			public static readonly string ACCESS_TOKEN = "JWT";
			public static readonly string REFRESH_TOKEN = "REFRESH_TOKEN";
			public static readonly string USERNAME = "USERNAME";
			public static readonly string PASSWORD = "PASSWORD";
			public static readonly string AVATAR = "AVATAR";
			public static readonly string GROUP_ID = "GROUP_ID";
			public static readonly string GROUP_NAME = "GROUP_NAME";
			public static readonly string UID = "UID";
			public static readonly string USER_LANGUAGE = "USER_LANGUAGE";
		}


		#region helper getters

		public string GetAccessToken()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.ACCESS_TOKEN);
		}

		public string GetRefreshToken()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.REFRESH_TOKEN);
		}

		public string GetUsername()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.USERNAME);
		}

		public string GetPassword()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.PASSWORD);
		}

		public string GetAvatar()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.AVATAR);
		}

		public string GetGroupName()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.GROUP_NAME);
		}

		public string GetLanguage()
		{
			return ObscuredPrefs.GetString(ObscuredGlobalKeys.USER_LANGUAGE);
		}
		
		public uint GetGroupID()
		{
			return ObscuredPrefs.GetUInt(ObscuredGlobalKeys.GROUP_ID);
		}

		public uint GetUID()
		{
			return ObscuredPrefs.GetUInt(ObscuredGlobalKeys.UID);
		}

		#endregion
		#region helper setters

		/// <summary>
		/// Null or empty returns false and leaves any stored avatar URL as it was, rather than
		/// clearing it.
		/// </summary>
		public bool UpdateAvatarURL(string url)
		{
			//We don't want to store avatars with empty urls
			if(string.IsNullOrEmpty(url))
				return false;

			ObscuredPrefs.SetString(ObscuredGlobalKeys.AVATAR,url);
			return true;
		}

		public bool UpdateAccessToken(string access_token)
		{
			//not going to store empty access_tokens
			if(string.IsNullOrEmpty(access_token))
				return false;

			ObscuredPrefs.SetString(ObscuredGlobalKeys.ACCESS_TOKEN,access_token);
			return true;
		}

		public bool UpdateRefreshToken(string refresh_token)
		{
			//not going to set an empty refresh token
			if(string.IsNullOrEmpty(refresh_token))
				return false;
			
			ObscuredPrefs.SetString(ObscuredGlobalKeys.REFRESH_TOKEN,refresh_token);
			return true;
		}

		/// <summary>
		/// If either argument is empty, neither is written, so a stored username is never paired
		/// with a new empty password.
		/// </summary>
		public bool SetCredentials(string username, string password)
		{
			//we don't want to save empty credentials
			if(string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
				return false;
			
			ObscuredPrefs.SetString(ObscuredGlobalKeys.USERNAME,username);
			ObscuredPrefs.SetString(ObscuredGlobalKeys.PASSWORD,password);

			return true;
		}
		/// <summary>
		/// Write-once: a later call returns false and keeps the first uid until DeleteUserInfo
		/// removes the key.
		/// </summary>
		public bool SetUID(uint uid)
		{
			// only store this value if the key doesn't already exist
			if(ObscuredPrefs.HasKey(ObscuredGlobalKeys.UID))
				return false;
			
			ObscuredPrefs.SetUInt(ObscuredGlobalKeys.UID,uid);
			return true;
		}

		/// <summary>
		/// Clears credentials, UID and group. Access token, refresh token, avatar and language stay
		/// stored. Removing UID here is what lets SetUID store a new id afterwards.
		/// </summary>
		public void DeleteUserInfo()
		{
			ObscuredPrefs.DeleteKey(ObscuredGlobalKeys.USERNAME);
			ObscuredPrefs.DeleteKey(ObscuredGlobalKeys.PASSWORD);
			ObscuredPrefs.DeleteKey(ObscuredGlobalKeys.UID);
			ObscuredPrefs.DeleteKey(ObscuredGlobalKeys.GROUP_ID);
			ObscuredPrefs.DeleteKey(ObscuredGlobalKeys.GROUP_NAME);
		}

		public bool UpdatePassword(string password)
		{
			//we don't want to save empty credentials
			if(string.IsNullOrEmpty(password))
				return false;

			ObscuredPrefs.SetString(ObscuredGlobalKeys.PASSWORD,password);
			
			return true;
		}

		/// <summary>
		/// uint.MaxValue is rejected as an id, as is an empty name, so
		/// UpdateUserGroup(uint.MaxValue, "A") returns false and stores nothing. Otherwise id and
		/// name are written together so they stay in step.
		/// </summary>
		public bool UpdateUserGroup(uint id, string name)
		{
			if(string.IsNullOrEmpty(name) || (id == uint.MaxValue))
				return false;

			ObscuredPrefs.SetUInt(ObscuredGlobalKeys.GROUP_ID,id);
			ObscuredPrefs.SetString(ObscuredGlobalKeys.GROUP_NAME,name);

			return true;
		}

		/// <summary>
		/// Null or empty is ignored without a result. Nothing here raises
		/// Language.OnLanguageChanged; subscribers are notified only through a separate
		/// Language.LanguageChanged call.
		/// </summary>
		public void UpdateLanguage(string lang)
		{
			if(string.IsNullOrEmpty(lang))
				return;
			ObscuredPrefs.SetString(ObscuredGlobalKeys.USER_LANGUAGE,lang);
		}
#endregion

	}
}
