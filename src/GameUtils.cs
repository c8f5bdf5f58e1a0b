using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameUtils
{
	public static IEnumerator LoadGameAsync(string sceneName)
	{
		GameEvents.ShowSpinner(true); // let everyone know we are loading our game so they can hide their UI and such.
		AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
		// Holding activation lets the load finish without switching scenes until the flag is set.
		async.allowSceneActivation = false;
		
		// async.progress stays below 0.9 until the scene is loaded (when not allowing automatic scene activation).
		while (async.progress < 0.9f) 
		{
			yield return null;
		}
		
		// have the system allow the scene to be activated when it is ready.
		async.allowSceneActivation = true;
		
		//wait until the async operation is complete.
		while (!async.isDone) 
		{	
			yield return async;
		}	
	}
}
