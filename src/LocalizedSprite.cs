/*
 * Switches the object's UI2DSprite between the English and Spanish sprites according to
 * Localization.language. It does this at Start and each time the scroll picker closes.
 */
using UnityEngine;

public class LocalizedSprite : MonoBehaviour 
{
	public Sprite Spanish_Sprite;
	public Sprite English_Sprite;
	
	// Use this for initialization
	void Start () 
	{
		GameEvents.OnScrollpickerClosed += UpdateSprites;
		UpdateSprites();
	}
	
	private void OnDestroy()
	{
		GameEvents.OnScrollpickerClosed -= UpdateSprites;
	}
	
	private void UpdateSprites()
	{
		UI2DSprite current = GetComponent<UI2DSprite>();
		// Logs and does nothing when no UI2DSprite is attached.
		if(current==null){
			Debug.Log("ATTACH A UI2dSPRITE RENDERER!!!!");
			return;
		}
		
		// Any other language leaves the current sprite unchanged.
		if(Localization.language == "English")
		{
			current.sprite2D = English_Sprite;
		}
		else if(Localization.language == "Spanish")
		{
			current.sprite2D = Spanish_Sprite;
		}
	}

}
