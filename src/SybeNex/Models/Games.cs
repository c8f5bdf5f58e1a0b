/*
 * Plain serializable classes with public fields and no methods, shaped after the game replies.
 * GameListData, ResourcesListData and AssignmentListData differ only in the capitalized key that
 * holds the same SearchGameData list, so the wrapper chosen must match the reply's key. Nested
 * objects and lists start non-null through their initializers.
 */
using System;
using System.Collections.Generic;

namespace SybeNex.Models
{
	/// <summary>
	/// One game as the search, review queue and assignment lists give it. The models here are
	/// filled by JsonUtility; field names are the JSON keys.
	/// </summary>
	[Serializable]
	public class SearchGameData
	{
		public uint id;
		public string title;
		public string description;
		public string language;
		public string resource_image;
		public string status;
		/// <summary>
		/// Text, next to the separate bool is_assigned; the two are independent fields.
		/// </summary>
		public string assigned;
		public bool is_assigned;
		public string assigned_by;
		public string due_date;
		public string message;
		public int hifive_count;
		/// <summary>
		/// Kept as a string, not a bool, so any check of it compares text.
		/// </summary>
		public string user_hifive;
		public int total_comments;
		public int views;
		public string user;
		public string creator_username;
		public string creator_role;
		public string creator_avatar;
		/// <summary>
		/// Reuses the id-and-name UserGroup shape for the grade.
		/// </summary>
		public UserGroup grade = new UserGroup();
		public SubjectData subject = new SubjectData();
	}

	[Serializable]
	public class SubjectData
	{
		/// <summary>
		/// Only the subject's id is read; other subject keys in a reply are not kept.
		/// </summary>
		public uint id;
	}

	[Serializable]
	public class GameListData
	{
		public List<SearchGameData> Games = new List<SearchGameData>();
	}

	[Serializable]
	public class ResourcesListData
	{
		public List<SearchGameData> Resources = new List<SearchGameData>();
	}

	[Serializable]
	public class AssignmentListData
	{
		public List<SearchGameData> Assignments = new List<SearchGameData>();
	}

	[Serializable]
	public class CreateGameReturnData
	{
		/// <summary>
		/// Capitalized, so it matches only an "Error" key, not "error".
		/// </summary>
		public string Error;
		public uint resource_id;
	}

	/// <summary>
	/// One game with its questions (resources_info).
	/// </summary>
	[Serializable]
	public class GameData
	{
		public string description;
		public string resource_image;
		public int hifive_count;
		public int total_comments;
		public string user_hifive;
		/// <summary>
		/// Questions with their answers nested inside; empty until filled.
		/// </summary>
		public List<QuestionData> questions = new List<QuestionData>();
	}

	[Serializable]
	public class QuestionData
	{
		/// <summary>
		/// An int here, while SearchGameData.id is a uint.
		/// </summary>
		public int id;
		public string title;
		public string description;
		public string question_image;
		public string question_sound;
		public List<AnswerData> answer = new List<AnswerData>();
	}

	[Serializable]
	public class AnswerData
	{
		public string text;
		/// <summary>
		/// A string like user_hifive, not a bool; correctness is decided by comparing its text.
		/// </summary>
		public string is_correct;
	}

	[Serializable]
	public class CommentsData
	{
		public List<string> comments = new List<string>();
	}

	[Serializable]
	public class HighScoresData
	{
		public List<ScoreData> scores = new List<ScoreData>();
	}

	[Serializable]
	public class ScoreData
	{
		public string user;
		public int score;
	}
}
