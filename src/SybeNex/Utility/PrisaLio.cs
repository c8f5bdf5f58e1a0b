// SybeNex.Utility.PrisaLio<T>: the GeniuSingleton<T> that holds the instance field and the lock
// that WebAPI takes around its request queue.
using UnityEngine;

namespace SybeNex.Utility
{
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
