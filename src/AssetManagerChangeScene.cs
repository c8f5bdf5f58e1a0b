/*
 * Moves on to the scene named in SceneName once AssetManagerEvents reports loading and sync, or
 * when a language is chosen. LoadLevel allows one load per scene through a flag reset on each
 * scene load, and on the first run picks Spanish, Portuguese or English from the device language,
 * recording that choice as done in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AssetManager))]
public class AssetManagerChangeScene : MonoBehaviour
{
    public string SceneName;

    bool videoShown = false;

    /// <summary>
    /// True while a load may start; LoadLevel clears it and each sceneLoaded sets it again.
    /// </summary>
    private bool mutex = true;
    public void OnLevelFinishedLoading(Scene scene , LoadSceneMode mode)
	{
        mutex = true;
	}
	
	public void LoadLevel()
	{
        if (mutex)
        {
            mutex = false;
            if (PlayerPrefs.GetInt("LanguageSet", 0) == 0)
            {
                SystemLanguage sysLang = Application.systemLanguage;

                switch (sysLang)
                {
                    case SystemLanguage.Spanish:
                        Localization.language = "Spanish";
                        break;

                    case SystemLanguage.Portuguese:
                        Localization.language = "Portuguese";
                        break;

                    default:
                        Localization.language = "English";
                        break;
                }

                PlayerPrefs.SetInt("LanguageSet", 1);
            }
            
            DoLoadLevel();
        }
    }

    private void DoLoadLevel()
    {
        // -2 is SleepTimeout.SystemSetting, undoing the never-sleep set by AssetManager.
        Screen.sleepTimeout = -2;
        Midelio.BFHelpers.Instance.LoadLevel(SceneName, true);
    }

    private void ShowVideo()
    {
        DoLoadLevel();
    }

    private void OnEnable()
    {
        AssetManagerEvents.OnFinishedLoadingAndSync += LoadLevel;
        AssetManagerEvents.OnLanguageSelected += ShowVideo;
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        AssetManagerEvents.OnFinishedLoadingAndSync -= LoadLevel;
        AssetManagerEvents.OnLanguageSelected -= ShowVideo;
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

}
