/*
 * Plain data classes that JsonUtility fills from the API's JSON responses by matching field names,
 * plus the Server record that WebAPI serializes in the inspector and ResourceFilter, which turns
 * optional query values into a WWWForm. Answers, Questions and ResourceInfo print themselves with
 * rich-text colour tags by walking their public fields through reflection and nesting the lists
 * they hold.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;

namespace QuaviRex
{
	#region Login
	/// <summary>
	/// Field names match the token endpoint's JSON keys; expires_in is in seconds, as WebAPI adds
	/// it to Time.time.
	/// </summary>
	public class LoginInfo
	{
		public string access_token;
		public int expires_in;
		public string refresh_token;
		public string scope;
		public string token_type;
	}

	#endregion

	#region GameList

	/// <summary>
	/// Marked Serializable because JsonUtility only fills list elements of serializable types.
	/// </summary>
	[Serializable]
	public class GameInfo
	{
		public int id;
		public string created_at;
		public string updated_at;
		public string name;
		public string description;
		public string scheme;
	}

	public class GameList
	{
		/// <summary>
		/// Filled from the wrapper object that WebAPI.GetGames builds around the array response.
		/// </summary>
		public List<GameInfo> gameInfoList;
	}

	#endregion

	#region ResourceInfo
	[Serializable]
	public class Answers
	{
		public uint id;
		public string text;
		public string icon;
		public bool is_correct;
		public string sound; 

		public override string ToString()
		{
			string data = "<color=blue>ANSWER:</color>" + Environment.NewLine;

			// GetFields returns the public fields, and each one becomes a coloured "name: value"
			// line.
			foreach (FieldInfo field in this.GetType().GetFields())
			{
				data += "<color=blue>" + field.Name + ":</color> " + field.GetValue(this).ToString() + Environment.NewLine;
			}

			return data;
		}
	}

	[Serializable]
	public class Questions
	{
		public string type;
		public string difficulty_level;
		public string incorrect_message;
		public string question_sound;
		public string title;
		public uint resource;
		public uint old_id;
		public uint id;
		public uint order;
		public string question_image;
		public uint answer_type;
		public string description;
		public List<Answers> answer;

		public override string ToString()
		{
			string data = "<color=blue>QUESTION:</color>" + Environment.NewLine;

			foreach (FieldInfo field in this.GetType().GetFields())
			{
				// The answer list is printed through IListExtensions.ToString instead of the
				// list's own ToString.
				if (typeof(IEnumerable<Answers>).IsAssignableFrom(field.FieldType))
				{
					data += Environment.NewLine;
					data += IListExtensions.ToString<Answers>((List<Answers>)field.GetValue(this));

				}
				else
				{
					data += "<color=blue>" + field.Name + ":</color> " + field.GetValue(this).ToString() + Environment.NewLine;
				}

			}

			return data;
		}
	}

	public class ResourceInfo
	{
		/// <summary>
		/// String fields start empty and questions starts as an empty list, so a ResourceInfo
		/// created with new prints without nulls.
		/// </summary>
		public string title = string.Empty;
		public string subject = string.Empty;
		public string exercise_type = string.Empty;
		public uint hifive_count;
		public string resource_image = string.Empty;
		public uint order;
		public uint total_comments;
		public string exercise_code = string.Empty;
		public string approval_user = string.Empty;
		public string career = string.Empty;
		public uint old_id;
		public uint user;
		public string benchmark = string.Empty;
		public uint views;
		public string grade_subject = string.Empty;
		public string printable_type = string.Empty;
		public bool assigned;
		public string creator_avatar = string.Empty;
		public uint status;
		public string description = string.Empty;
		public string video_type = string.Empty;
		public string creator_username = string.Empty;
		public bool featured;
		public uint id;
		public uint game;
		public string grade = string.Empty;
		public bool is_vr;
		public string standard = string.Empty;
		public uint bank_featured_order;
		public string creator_role = string.Empty;
		public bool user_hifive;
		public string skill = string.Empty;
		public bool active;
		public uint language;
		public uint career_featured_order;
		public string type = string.Empty;
		public List<Questions> questions = new List<Questions> ();
		public string sound = string.Empty;
		public string Error = string.Empty;

		public override string ToString()
		{
			string data = "<color=blue>RESOURCE:</color>" + Environment.NewLine;

			foreach (FieldInfo field in this.GetType().GetFields())
			{
				// Only questions matches IEnumerable<Questions>; strings are IEnumerable<char> and
				// take the plain branch.
				if (typeof(IEnumerable<Questions>).IsAssignableFrom(field.FieldType))
				{
					data += Environment.NewLine;
					data += Environment.NewLine;

					data += IListExtensions.ToString<Questions>((List<Questions>)field.GetValue(this));

				}
				else
				{
					data += "<color=blue>" + field.Name + ":</color> " + field.GetValue(this).ToString() + Environment.NewLine;
				}

			}

			return data;
		}
	}

	[Serializable]
	public class ResourceList
	{
		/// <summary>
		/// The JSON must hold the list under a key named Games for JsonUtility to fill it.
		/// </summary>
		public List<ResourceInfo> Games;
	}
	#endregion

	#region ResourceFilter
	public class ResourceFilter
	{
		public string gid;
		public string keywords;
		public string app_name;
		public string lid;
		public string my_games;

		/// <summary>
		/// Only fields that are not null become entries, so an empty string is still sent as an
		/// empty value.
		/// </summary>
		public WWWForm GetForm()
		{
			WWWForm form = new WWWForm();

			Add(form, "gid", gid);
			Add(form, "keywords", keywords);
			Add(form, "app_name", app_name);
			Add(form, "lid", lid);
			Add(form, "my_games", my_games);

			return form;
		}

		void Add(WWWForm form, string type, string value)
		{
			if (value != null)
			{
				form.AddField(type, value);
			}
		}
	}
	#endregion

	#region ScoreResult
	[Serializable]
	public class Scores : IComparable<Scores>
	{
		public string user;
		public int score;

		/// <summary>
		/// Sorts the highest score first: this 10 against other 25 gives 15, placing this after
		/// other; a null other counts as smaller, so it sorts first.
		/// </summary>
		public int CompareTo(Scores other)
		{
			if (other == null)
			{
				return 1;
			}
			return other.score - this.score;
		}
	}

	public class ScoreResult
	{
		public string result;
		public string error;

		public List<Scores> scores;
	}

	#endregion

	#region server
	[Serializable]
	public class Server
	{
		public string URL;
		public string clientID;
		public string clientSecret;

		/// <summary>
		/// Used by the field initializers in WebAPI for the live server and two others; Awake later
		/// overwrites clientID and clientSecret.
		/// </summary>
		public Server(string URL, string clientID, string clientSecret)
		{
			this.URL = URL;
			this.clientID = clientID;
			this.clientSecret = clientSecret;
		}
	}
	#endregion
}
