using System;
using System.Collections.Generic;

namespace SybeNex.Models
{
	/// <summary>
	/// The login token. The models here are filled by JsonUtility; field names are the JSON keys.
	/// </summary>
	[Serializable]
	public class OAuth
	{
		public string access_token;
		public string refresh_token;
		public int expires_in;
	}

	[Serializable]
	public class UserInfo
	{
		public uint id;
		public string username;
		public string first_name;
		public string last_name;
		public string email;
		public string avatar;
		public string group;
		public uint group_id;
		public string last_login;
		// Left null when the reply has no errors key; RegisterController counts that as success.
		public string[] errors;
	}

	/// <summary>
	/// A user group (role) or a grade: both come as id and name.
	/// </summary>
	[Serializable]
	public class UserGroup
	{
		public uint id;
		public string name;
	}

	[Serializable]
	public class UserApproversList
	{
		public List<UserInfo> Teachers = new List<UserInfo>();
		public List<UserInfo> Parents = new List<UserInfo>();
	}
}
