/*
 * Destroy takes effect at frame end, so the optional close callback still runs after it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InstructionsController : MonoBehaviour {

	public GameObject page1;

	public Action OnCloseInstruction;


	public void CloseInstructions ()
	{
		Destroy( gameObject );

		if ( OnCloseInstruction != null ) {
			OnCloseInstruction();
		}
	}
}
