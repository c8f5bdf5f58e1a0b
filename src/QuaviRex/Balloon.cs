using UnityEngine;
using UnityEngine.UI;

namespace QuaviRex {
	public class Balloon : MonoBehaviour {
		
		public Animator animator;
		public Image image;
		public Text content;
		public bool isAnswer;
		public bool isCorrect;
		public bool popped;

		// Update is called once per frame
		void Update () {
			if ( !popped ) {
				// Rise speed is scaled by screen height, so crossing the screen takes the same
				// time at any resolution.
				transform.Translate ( Vector3.up * Screen.height * Time.deltaTime * GameController.Instance.speed ); 
			}
			else {
				transform.Translate ( Vector3.down * Screen.height * Time.deltaTime * 2); 
			}
		}

		public void OnClick(){
			if ( !popped ) {
				if ( Camera.main.WorldToScreenPoint( transform.position ).y < Screen.height * 0.5f ) {
					// Make sure to only pop ballons that are in the upper half of the screen
					return;
				}

				// An answer balloon pops the whole group, so only one answer counts per question;
				// any other balloon pops alone.
				if ( isAnswer ) {
					if ( isCorrect ) {
						GameController.Instance.correctAnswers++; // Increment score

						GameController.lastAnswerWasCorrect = true;
					}
					else {
						GameController.lastAnswerWasCorrect = false;
					}

					// This loop includes the balloon that was clicked.
					foreach ( var balloon in transform.parent.GetComponentsInChildren<Balloon>() ) {
						balloon.popped = true;
						balloon.animator.Play ( "Pop" );
					}
				}
				else {
					popped = true;
					animator.Play ( "Pop" );
				}
			}
		}
	}
}
