/*
 * On click, plays the RecordAudio component's current clip. Its own play sprite is hidden at Start
 * and shown or hidden on request.
 */
using UnityEngine;

public class PlayRecording : MonoBehaviour {
	
	private UI2DSprite PlaySprite;
	
	public RecordAudio Record;
	public AudioSource AudioSource;
	
	private bool _showing;
	// Use this for initialization
	void Start () 
	{
		PlaySprite = this.GetComponent<UI2DSprite>();
		PlaySprite.enabled = false;
	}

	void OnClick()
	{
		// Does nothing until a recording exists.
		if(Record.Recording != null)
		{
			AudioSource.clip = Record.Recording;
			AudioSource.Play();
		}
	}

	public void ShowRecordingSprite()
	{
		PlaySprite.enabled = true;
		_showing = true;
	}

	public void HideRecordingSprite()
	{
		// The null check lets Hide run before Start has fetched the sprite.
		if(PlaySprite!=null)
		{
			PlaySprite.enabled = false;
		}
			
		_showing = false;
	}
}
