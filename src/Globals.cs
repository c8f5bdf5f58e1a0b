/*
 * Stores app configuration and user session values in ObscuredPrefs under fixed string keys, and
 * reads them back through static getters. InitializePrefs must run first. It writes the app
 * identity and client values, seeds the user fields with unset markers only when they are absent,
 * resets the game id, and removes old keys when the stored version code differs. The setters
 * ignore empty strings or uint.MaxValue. DeleteUserCredentials restores the markers and clears
 * InformationController's lastSearch.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class Globals 
{
	public static readonly string DEFAULT_STRING_VALUE = string.Empty;
	/// <summary>
	/// uint.MaxValue marks a numeric value as unset; SetUserID and SetGameID refuse it, so only
	/// InitializePrefs and DeleteUserCredentials store it.
	/// </summary>
	public static readonly uint DEFAULT_NUMERIC_VALUE = uint.MaxValue;

    private static readonly int VERSION_CODE = 1902273893;

	private static readonly string KEY_APPVERSION = "app_version";
	private static readonly string KEY_APPTYPE = "app_type";
    private static readonly string KEY_APPTYPEID = "app_type_id";
    private static readonly string KEY_APPNAME = "app_name";
	private static readonly string KEY_APPID = "app_id";
    private static readonly string KEY_CLIENT_ID = "client_id";
    private static readonly string KEY_CLIENT_SECRET = "client_secret";
    private static readonly string KEY_GAMEID = "game_id";
	private static readonly string KEY_UID = "uid";
	private static readonly string KEY_USERNAME = "username";
	private static readonly string KEY_PASSWORD = "password";
	private static readonly string KEY_AVATAR = "avatar";
    private static readonly string KEY_ACCESS = "access";

	private static readonly string KEY_APP_NAME = "app_name";

	/// <summary>
	/// Static, so InitializePrefs writes at most once per process and can run again after an app
	/// restart.
	/// </summary>
	private static bool bSetupComplete = false;

	public static string GetAppType()
	{
		return ObscuredPrefs.GetString( KEY_APPTYPE );
	}

	public static int GetAppTypeID()
	{
		return ObscuredPrefs.GetInt(KEY_APPTYPEID);
	}

	public static string GetAppName()
	{
		return ObscuredPrefs.GetString( KEY_APPNAME );
	}

	public static uint GetAppID()
	{
		return ObscuredPrefs.GetUInt( KEY_APPID );
	}

	public static string GetClientID()
	{
		return ObscuredPrefs.GetString( KEY_CLIENT_ID );
	}

    public static string GetClientSecret()
    {
        return ObscuredPrefs.GetString(KEY_CLIENT_SECRET);
    }

	public static uint GetGameID()
	{
		return ObscuredPrefs.GetUInt( KEY_GAMEID );
	}

	public static uint GetUserID()
	{
		return ObscuredPrefs.GetUInt( KEY_UID );
	}

	public static string GetUsername()
	{
		return ObscuredPrefs.GetString( KEY_USERNAME );
	}

	public static string GetPassword()
	{
		return ObscuredPrefs.GetString( KEY_PASSWORD );
	}

	public static string GetAvatarUrl()
	{
		return ObscuredPrefs.GetString( KEY_AVATAR );
	}

    public static string GetAccess()
    {
        return ObscuredPrefs.GetString(KEY_ACCESS);
    }

    public static void InitializePrefs(string app_type, string app_name,
                                       int app_id, int app_type_id,
                                       string client_id, string client_secret)
	{
		#region Error Handling
		// A repeated call returns before any write, so the values passed to it are ignored.
		if( bSetupComplete )
		{
			Debug.LogWarning( "Trying to call InitializePrefs more than once!" );
			return;
		}
		
		// An invalid type or name leaves bSetupComplete false, so a later call can still complete
		// setup; client id and secret are not checked.
		if( string.IsNullOrEmpty( app_type ) 
			|| string.IsNullOrEmpty( app_name ) )
		{
			Debug.LogWarning( "Trying to do initial setup with invalid app type or name!" );
			return;
		}
		#endregion
		
		bSetupComplete = true;
		
		// App identity and client values are overwritten on every successful setup, unlike the
		// user fields below.
		ObscuredPrefs.SetString( KEY_APPNAME, app_name );
		ObscuredPrefs.SetString( KEY_APPTYPE, app_type );
        ObscuredPrefs.SetInt(KEY_APPID, app_id);
        ObscuredPrefs.SetInt(KEY_APPTYPEID, app_type_id);
        ObscuredPrefs.SetString(KEY_CLIENT_ID, client_id);
        ObscuredPrefs.SetString(KEY_CLIENT_SECRET, client_secret);

        // User fields are seeded only when missing, so a saved login survives restarts.
        if (!ObscuredPrefs.HasKey( KEY_UID ) )
		{
			ObscuredPrefs.SetUInt( KEY_UID, DEFAULT_NUMERIC_VALUE );
		}
		if( !ObscuredPrefs.HasKey( KEY_USERNAME ) )
		{
			ObscuredPrefs.SetString( KEY_USERNAME, DEFAULT_STRING_VALUE );
		}
		if( !ObscuredPrefs.HasKey( KEY_PASSWORD ) )
		{
			ObscuredPrefs.SetString( KEY_PASSWORD, DEFAULT_STRING_VALUE );
		}
		if( !ObscuredPrefs.HasKey( KEY_AVATAR ) )
		{
			ObscuredPrefs.SetString( KEY_AVATAR, DEFAULT_STRING_VALUE );
		}
		
        // The game id is reset to the unset marker on every setup, so SetGameID has to be called
        // again each session.
        ObscuredPrefs.SetUInt( KEY_GAMEID, DEFAULT_NUMERIC_VALUE );

		// On first run the current code is stored, so the comparison below matches and nothing is
		// removed.
		if( !ObscuredPrefs.HasKey( KEY_APPVERSION ) )
		{
			ObscuredPrefs.SetInt( KEY_APPVERSION, VERSION_CODE );
		}
		// The stored code is not rewritten here, so while it differs these three keys are removed
		// on every setup.
		if( ObscuredPrefs.GetInt( KEY_APPVERSION ) != VERSION_CODE )
		{
			Debug.LogWarning( "Removing old keys from storage" );
			ObscuredPrefs.DeleteKey( "gameid" );
			ObscuredPrefs.DeleteKey( "gameId" );
			ObscuredPrefs.DeleteKey( "questionId" );
		}
	}

	/// <summary>
	/// uint.MaxValue is refused because it is the unset marker; the previous id stays stored.
	/// </summary>
	public static void SetUserID( uint uid )
	{
		#region Error Handling
		if( uid == uint.MaxValue )
		{
			Debug.LogError( "INTEGRATION ISSUE! -Trying to set user id to an invalid value!" );
			return;
		}
		#endregion

		if( ObscuredPrefs.GetInt(KEY_UID) != uint.MaxValue )
			Debug.Log("User id was not = max value, thats good");

		ObscuredPrefs.SetUInt( KEY_UID, uid );
	}

	/// <summary>
	/// Both values must be non-empty; otherwise neither is written, so username and password always
	/// change together.
	/// </summary>
	public static void SetUserCredentials( string username, string password )
	{
		#region Error Handling
		if( string.IsNullOrEmpty( username ) 
			|| string.IsNullOrEmpty( password ) )
		{
			Debug.LogWarning( "Trying to set credentials to an invalid username or password" );
			return;
		}
		#endregion

		ObscuredPrefs.SetString( KEY_USERNAME, username );
		ObscuredPrefs.SetString( KEY_PASSWORD, password );
	}

	/// <summary>
	/// An empty URL is ignored and the previously stored avatar URL is kept.
	/// </summary>
	public static void SetAvatarUrl( string avatarUrl )
	{
		#region Error Handling
		if( string.IsNullOrEmpty( avatarUrl ) )
		{
			Debug.LogWarning( "Null or empty url string passed for avatar URL" );
			return;
		}
		#endregion
		
		ObscuredPrefs.SetString( KEY_AVATAR, avatarUrl );
	}

    /// <summary>
    /// An empty value is ignored and the previous access value is kept.
    /// </summary>
    public static void SetAccess(string access)
    {
        #region Error Handling
        if (string.IsNullOrEmpty(access)) {
                Debug.LogError("INTEGRATION ISSUE! -Trying to set avatar to an invalid URL" );
                return; }
        #endregion

        ObscuredPrefs.SetString(KEY_ACCESS, access);
    }

   

    /// <summary>
    /// Writes the unset markers instead of deleting the keys, so the getters return an empty string
    /// and uint.MaxValue afterwards; the avatar and app identity are left as they are.
    /// </summary>
    public static void DeleteUserCredentials()
	{
		ObscuredPrefs.SetString( KEY_USERNAME, DEFAULT_STRING_VALUE);
		ObscuredPrefs.SetString( KEY_PASSWORD, DEFAULT_STRING_VALUE);
		ObscuredPrefs.SetUInt( KEY_UID, DEFAULT_NUMERIC_VALUE );
		Midelio.Singleton<InformationController>.Instance.lastSearch = DEFAULT_STRING_VALUE;
	}

	/// <summary>
	/// Refusing uint.MaxValue means only InitializePrefs can put the game id back to unset.
	/// </summary>
	public static void SetGameID( uint gameId )
	{
		#region Error Handling
		if( gameId == uint.MaxValue )
		{
			Debug.LogWarning( "Trying to set an invalid game id!" );
			return;
		}
		#endregion

		ObscuredPrefs.SetUInt( KEY_GAMEID, gameId );
	}
}
