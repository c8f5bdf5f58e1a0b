using UnityEngine;

namespace Midelio
{
    /// <summary>
    /// The component singleton of the Midelio parts: found in the scene or created on first use,
    /// kept across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        /// <summary>
        /// Made again after the last one was destroyed.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    T[] found = FindObjectsOfType<T>();
                    if (found.Length > 0)
                    {
                        _instance = found[0];
                        DontDestroyOnLoad(_instance.gameObject);
                    }
                    else
                    {
                        // AddComponent runs Awake, which registers the new component.
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The first live one becomes the instance and is kept across scene loads; a later copy
        /// (say, from a scene loaded again) leaves it in place and goes with its own scene.
        /// </summary>
        public virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }

            if (ReferenceEquals(_instance, this))
            {
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log(typeof(T).Name + " already has an instance; this copy is not kept.");
            }
        }
    }
}
