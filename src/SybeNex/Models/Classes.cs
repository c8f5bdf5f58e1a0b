using System;
using System.Collections.Generic;

namespace SybeNex.Models
{
	/// <summary>
	/// The classes reply. The models here are filled by JsonUtility; field names are the JSON keys.
	/// </summary>
	[Serializable]
	public class ClassListData
	{
		public List<ClassData> classes = new List<ClassData>();
	}

	/// <summary>
	/// A teacher's class, or a parent's kids (the students reply has the same shape).
	/// </summary>
	[Serializable]
	public class ClassData
	{
		public int id;
		public string name;
		public List<KidData> students = new List<KidData>();
	}

	[Serializable]
	public class ClassTypeData
	{
		public uint id;
		public string name;
	}

	[Serializable]
	public class KidData
	{
		public int id;
		public string username;
		public string firstname;
		public string lastname;
		public string avatar;
		public int track;
		public UserGroup grade = new UserGroup();
	}
}
