using System;
using System.Collections.Generic;

namespace SybeNex.Models
{
	/// <summary>
	/// A grade's subject. The models here are filled by JsonUtility or GeniusJSON; field names are the
	/// JSON keys.
	/// </summary>
	[Serializable]
	public class UserGradeSubjects
	{
		public uint id;
		public uint grade_id;
		public string grade_name;
		public int subject_id;
		public string subject_name;
	}

	[Serializable]
	public class UserBenchmarks
	{
		public uint id;
		public string name;
	}

	[Serializable]
	public class UserBenchmarksLevels
	{
		public uint id;
		public string name;
		public string benchmark_name;
		public int order;
	}

	[Serializable]
	public class GraphicsBankCategoryData
	{
		public uint id;
		public string name;
	}

	[Serializable]
	public class GraphicsBankListData
	{
		public List<GraphicsBankData> Graphics = new List<GraphicsBankData>();
	}

	[Serializable]
	public class GraphicsBankData
	{
		public int id;
		public string name;
		public string image;
	}
}
