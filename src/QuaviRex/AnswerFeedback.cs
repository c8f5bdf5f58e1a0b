/*
 * Picks a sprite from the static flag that Balloon.OnClick sets, then restarts the animator at its
 * "Init" state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaviRex {
	public class AnswerFeedback : MonoBehaviour {

		public Sprite correctAnswerSprite;
		public Sprite wrongAnswerSprite;

		public Animator animator;

		public Image image;

		public void Play(){
			if ( GameController.lastAnswerWasCorrect ) {
				image.sprite = correctAnswerSprite;
			}
			else {
				image.sprite = wrongAnswerSprite;
			}

			animator.Play ( "Init" );
		}

	}
}
