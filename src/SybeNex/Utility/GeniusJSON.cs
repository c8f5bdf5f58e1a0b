using System;
using UnityEngine;

namespace SybeNex.Utility
{
	/// <summary>
	/// Reads a reply that is a top-level JSON array into T[] through JsonUtility (which reads objects
	/// only, so the array is wrapped).
	/// </summary>
	public static class GeniusJSON
	{
		[Serializable]
		private class ArrayWrapper<T>
		{
			public T[] items;
		}

		/// <summary>
		/// An empty reply, "[]" or a reply that is not an array gives an empty array.
		/// </summary>
		public static T[] FromJSON<T>(string json)
		{
			string text = json == null ? string.Empty : json.Trim();
			if (!text.StartsWith("["))
			{
				if (text.Length > 0)
					Debug.Log("GeniusJSON: the reply is not a JSON array: " + text);
				return new T[0];
			}

			ArrayWrapper<T> wrapper = JsonUtility.FromJson<ArrayWrapper<T>>("{\"items\":" + text + "}");
			if (wrapper == null || wrapper.items == null)
				return new T[0];
			return wrapper.items;
		}
	}
}
