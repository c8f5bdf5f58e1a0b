/*
 * Record button driven by _state. A click in state 0 starts recording, in 1 it stops, in 2 it
 * plays the clip back, and in 3 it stops playback. Playback also stops when it ends. The sprite
 * and the delete button follow the state, and NewRecording resets everything to 0.
 */
using UnityEngine;
using System.Collections;

public class RecordAudio : MonoBehaviour 
{
	public AudioClip Recording;
	public AudioSource RecordingAudio;

	public Sprite Record;
	public Sprite Stop_Record;
	public Sprite Stop_Play;
	public Sprite Play;

	public GameObject DeleteRecording;

	private bool _isRecording;
	private UI2DSprite _spriteRenderer;
	private int _state;

	// Use this for initialization
	void Start () 
	{
		//states 0 - not recording, 1 - recording, 2- recorded, 3 -playback
		_spriteRenderer = this.GetComponent<UI2DSprite>();
		_spriteRenderer.sprite2D = Record;
	}
	void OnClick()
	{
		//Record/Stop
		if(_state==0 || _state == 1)
		{
			RecordClip();
		}
		//Play
		else if(_state==2)
		{
			PlayAudio();
		}
		//Stop
		else if(_state==3)
		{
			StopPlayingAudio();
		}
	}

	/// <summary>
	/// Loads an external clip straight into the recorded state, ready to play.
	/// </summary>
	public void SetAudioClip(AudioClip clip)
	{
		Recording = clip;
		_state = 2;
		_spriteRenderer.sprite2D = Play;
		DeleteRecording.SetActive(true);
	}

	private void RecordClip()
	{
		
		if(!_isRecording)
		{
			// An empty device name uses the default microphone. The clip is a looping 10-second
			// buffer at 44100 Hz.
			Recording = Microphone.Start(string.Empty,true,10, 44100);
			_spriteRenderer.sprite2D = Stop_Record;
			_isRecording = true;
			_state = 1;
		}
		else
		{
			Microphone.End(string.Empty);
			_spriteRenderer.sprite2D = Play;
			_isRecording = false;
			_state = 2;
			DeleteRecording.SetActive(true);
		}
		
		
	}


	private void PlayAudio()
	{
		_spriteRenderer.sprite2D = Stop_Play;
		_state = 3;
		RecordingAudio.clip = Recording;
		RecordingAudio.Play();
		
		// Returns the button to state 2 when playback finishes on its own.
		StartCoroutine(PollAudioEnd());
	}
	
	private IEnumerator PollAudioEnd()
	{
		while(RecordingAudio.isPlaying)
		{
			// Checks isPlaying once per frame.
			yield return new WaitForEndOfFrame();
		}
		StopPlayingAudio();
	}

	private void StopPlayingAudio()
	{
		RecordingAudio.Stop();
		_spriteRenderer.sprite2D = Play;
		_state = 2;
	}

	public void NewRecording()
	{
		// Stops the polling so a finished playback cannot set the state back to 2 after the reset.
		StopAllCoroutines();
		DeleteRecording.SetActive(false);
		Recording = null;
		// Guards calls made before Start has fetched the renderer.
		if(_spriteRenderer!=null)
			_spriteRenderer.sprite2D = Record;
		_state = 0;
	}
}
