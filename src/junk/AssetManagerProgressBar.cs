/*
 * Attached beside the AssetManager, it fetches that component in Start and, while enabled, keeps a
 * sceneLoaded subscription, added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace junk
{
    [RequireComponent(typeof(AssetManager))]
    public class AssetManagerProgressBar : MonoBehaviour
    {
        private AssetManager manager;
        public float FillAnimationSpeed = 4f;


        void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }
        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        void Start()
        {
            manager = GetComponent<AssetManager>();
        }

        public void OnLevelFinishedLoading(Scene scene , LoadSceneMode mode)
	        {
	        }

        void Update()
        {

        }


    }
}
