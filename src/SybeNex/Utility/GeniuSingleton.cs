using UnityEngine;

namespace SybeNex.Utility
{
	/// <summary>
	/// The component singleton of SybeNex (WebAPI, ValleRa); the one instance is kept in
	/// PrisaLio&lt;T&gt;.s_Instance.
	/// </summary>
	public class GeniuSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		/// <summary>
		/// Found in the scene or created on first use, kept across scene loads; made again after it
		/// was destroyed.
		/// </summary>
		public static T Instance
		{
			get
			{
				lock (PrisaLio<T>.s_Lock)
				{
					if (PrisaLio<T>.s_Instance == null)
					{
						T[] found = FindObjectsOfType<T>();
						if (found.Length > 0)
							PrisaLio<T>.s_Instance = found[0];
						else
							PrisaLio<T>.s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
						DontDestroyOnLoad(PrisaLio<T>.s_Instance.gameObject);
					}
					return PrisaLio<T>.s_Instance;
				}
			}
		}

		/// <summary>
		/// Only a component of type T registers itself. A second T leaves the first in place.
		/// </summary>
		protected virtual void Awake()
		{
			T self = this as T;
			if (self == null)
				return;

			lock (PrisaLio<T>.s_Lock)
			{
				if (PrisaLio<T>.s_Instance == null)
				{
					PrisaLio<T>.s_Instance = self;
					DontDestroyOnLoad(gameObject);
				}
			}
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			if (ReferenceEquals(PrisaLio<T>.s_Instance, this))
				PrisaLio<T>.s_Instance = null;
		}
	}
}
