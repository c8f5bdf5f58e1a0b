/*
 * Audio toggle button. The saved AudioOn preference sets the starting state and each click flips
 * it. Every change raises GameEvents.SoundChanged, swaps the icon and stores 1 or 0.
 */
using UnityEngine;

public class MuteAudio : MonoBehaviour 
{
	public Sprite AudioOn;
	public Sprite AudioOff;
	
	private UI2DSprite _spriteRenderer;
	
	private bool _audioOn;
	
	
	// Use this for initialization
	void Start () 
	{
		_spriteRenderer = this.GetComponent<UI2DSprite>();
		// A missing key reads as 1, so audio starts on.
		if(PlayerPrefs.GetInt ("AudioOn", 1) == 1)
		{
			TurnAudio(true);
		}
		else
		{
			TurnAudio(false);
		}
	}

	private void TurnAudio(bool value)
	{
		//Toggle other audios
		GameEvents.SoundChanged(value);

		if(value)
		{
			_spriteRenderer.sprite2D = AudioOn;
			_audioOn=true;
			PlayerPrefs.SetInt("AudioOn", 1);
		}
		else
		{
			_spriteRenderer.sprite2D = AudioOff;
			_audioOn=false;
			PlayerPrefs.SetInt("AudioOn", 0);
		}


	}

	void OnClick()
	{
		//Toggle audio sprite
		_audioOn = !_audioOn;
		TurnAudio(_audioOn);

	}
}
