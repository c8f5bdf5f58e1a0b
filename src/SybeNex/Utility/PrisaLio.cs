using UnityEngine;

namespace SybeNex.Utility
{
	/// <summary>
	/// The GeniuSingleton&lt;T&gt; that holds the instance and the lock WebAPI takes around its
	/// request queue.
	/// </summary>
	public class PrisaLio<T> : GeniuSingleton<T> where T : MonoBehaviour
	{
		/// <summary>
		/// The one instance; GeniuSingleton&lt;T&gt;.Instance fills it. Read Instance unless the
		/// object is known to be alive.
		/// </summary>
		public static T s_Instance;
		public static readonly object s_Lock = new object();
	}
}
