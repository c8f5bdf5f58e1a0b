/*
 * Turns balloon trigger contacts into game steps. A detector with top unset reacts to the top
 * boundary: unless the game is over or a step fired less than a second ago, an unpopped balloon
 * reaching it counts as missed and advances the question or answer flow, and the balloon is
 * destroyed either way. A detector with top set reacts to the bottom boundary once its balloon is
 * popped: an answer starts answer feedback and clears every balloon under the same parent, while a
 * popped question just advances. GameController.lastStepTime is the shared debounce.
 */
using UnityEngine;


namespace QuaviRex
{
    public class CollisionDetector : MonoBehaviour
    {
        public bool top;
        public Balloon balloon;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!top)
            {
                if (collision.tag == "Top Boundary")
                {
                    // Example: after a step at 10.0s, any contact before 11.0s only destroys the
                    // balloon and starts no step.
                    if (!GameController.Instance.gameOver && Time.time > GameController.Instance.lastStepTime + 1f)
                    {
                        // Avoid double-firing
                        if (!balloon.popped)
                        {
                            GameController.Instance.lastStepTime = Time.time;

                            // Player has failed to answer - proceed to next step
                            if (balloon.isAnswer)
                            {
                                GameController.lastAnswerWasCorrect = false;
                                GameController.Instance.Answer_OnTouchBoundary();
                            }
                            else
                            {
                                GameController.lastAnswerWasCorrect = false;
                                GameController.Instance.Question_OnTouchBoundary();
                            }
                        }
                    }

                    // Destroy balloon regardless
                    Destroy(balloon.gameObject);
                }
            }


            // Answer - Destroy all siblings, go back to asking player a question after a delay
            if (balloon.popped)
            {
                if(top && collision.tag == "Bottom Boundary")
                {
                    if (balloon.isAnswer)
                    {
                        if (Time.time > GameController.Instance.lastStepTime + 1f)
                        {
                            GameController.Instance.lastStepTime = Time.time;
                            GameController.Instance.Answer_OnTouchBoundary();
                            // GetComponentsInChildren also returns this balloon itself, so it is
                            // destroyed together with its siblings.
                            foreach (Balloon siblingBalloon in balloon.transform.parent.GetComponentsInChildren<Balloon>())
                            {
                                Destroy(siblingBalloon.gameObject);
                            }
                        }
                    }
                    else
                    {
                        Destroy(balloon.gameObject);
                        GameController.Instance.NextStep();
                    }

                }
            }

        }
    }
}
