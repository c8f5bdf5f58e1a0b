/*
 * Runs one quiz round over the shared resource data from WebAPI. StartGame shuffles the questions
 * and each question's answers in place, then schedules NextStep. NextStep alternates between
 * spawning a question balloon and spawning one balloon per answer, and the collision handling and
 * the feedback coroutine call it again to move on. The round ends once every question has had its
 * answers shown: gameOver is set and the score goes to UIController. Awake publishes this instance
 * as the static Instance that the balloon detectors use.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace QuaviRex
{
    public class GameController : MonoBehaviour
    {
        public float speed = 0.5f;

        public bool gameOver;

        public UIController uIController;

        public GameObject balloonPrefab;
        public Transform balloonsContainer;
        public Transform answersContainer;

        public AnswerFeedback answerFeedback;

        /// <summary>
        /// Index of the question whose answers are shown next; DisplayAnswers increments it, not
        /// DisplayQuestion.
        /// </summary>
        [HideInInspector] public int currentQuestion;

        bool started;

        /// <summary>
        /// Its parity selects the next action: even shows a question, odd shows that question's
        /// answers.
        /// </summary>
        int step;
        /// <summary>
        /// Time.time of the last step fired from a boundary contact; CollisionDetector ignores
        /// contacts within one second of it.
        /// </summary>
        [HideInInspector] public float lastStepTime;

        public int correctAnswers;

        ResourceInfo resourceInfo;

        // Resource
        public AudioClip correctPoppingSound;
        public AudioClip incorrectPoppingSound;

        // Singleton
        static GameController _instance;
        public static GameController Instance
        {
            get
            {
                return _instance;
            }
        }


        private void Awake()
        {
            // Assigned in Awake so the instance exists before any Start or collision callback
            // reads it.
            _instance = this;
        }


        public void SetSpeed(float speed)
        {
            this.speed = speed;
            Debug.Log("<color=yellow>Speed set to " + speed + "</color>");
        }

        public void ResetGame()
        {
            started = false;
            gameOver = false;
            currentQuestion = 0;
            correctAnswers = 0;
            step = 0;
            lastStepTime = 0f;
            lastAnswerWasCorrect = false;

            uIController.ClearScoreboard();
        }

        public void StartGame()
        {
            // The started flag turns repeated calls into no-ops until ResetGame clears it, so the
            // data is shuffled once per round.
            if (!started)
            {
                resourceInfo = WebAPI.Instance.resourceInfo;

                started = true;

                resourceInfo.questions.Shuffle();
                foreach(Questions question in resourceInfo.questions)
                {
                    question.answer.Shuffle();
                }

                Invoke("NextStep", 1f);
            }
        }


        public void NextStep()
        {
            // Example with two questions: the calls at steps 0 to 3 show question 0, its answers,
            // question 1 and its answers; currentQuestion is then 2, so the fifth call ends the
            // game.
            if (currentQuestion >= resourceInfo.questions.Count)
            {
                Debug.Log("<color=red>GAME OVER!</color>");
                gameOver = true;

                uIController.EndGame(correctAnswers.ToString());
            }
            else
            {
                if (step % 2 == 0)
                {
                    DisplayQuestion();
                }
                else
                {
                    DisplayAnswers();
                }

                step++;
            }
        }

        public void DisplayQuestion()
        {
            GameObject go = Instantiate(balloonPrefab, balloonsContainer);
            Balloon balloon = go.GetComponent<Balloon>();
            Questions q = resourceInfo.questions[currentQuestion];
            balloon.content.text = q.title;

            if(!string.IsNullOrEmpty(q.question_image))
            {
                balloon.image.sprite = q.question_image.GetSpriteFromURL();
            }
            if(!string.IsNullOrEmpty(q.question_sound))
            {
            }
        }

        public void DisplayAnswers()
        {
            foreach (Answers answer in resourceInfo.questions[currentQuestion].answer)
            {
                GameObject go = Instantiate(balloonPrefab, answersContainer);
                Balloon balloon = go.GetComponent<Balloon>();
                balloon.content.text = answer.text;
                balloon.isAnswer = true;
                balloon.isCorrect = answer.is_correct;
                if (!string.IsNullOrEmpty(answer.icon))
                {
                    balloon.image.sprite = answer.icon.GetSpriteFromURL();
                }
            }

            currentQuestion++;
        }


        // Question Pops
        public void Question_OnTouchBoundary()
        {
            NextStep();
        }

        // Answer was correct?
        public static bool lastAnswerWasCorrect = false;
        public void Answer_OnTouchBoundary()
        {
            if (currentQuestion < resourceInfo.questions.Count)
            {

            }
            StartCoroutine(AnswerFeedback());
        }

        public IEnumerator AnswerFeedback()
        {
            // Waiting one frame lets the calling collision callback finish before the feedback
            // object is activated.
            yield return null;

            answerFeedback.gameObject.SetActive(true);
            answerFeedback.Play();

            yield return new WaitForSeconds(0.6f);

            answerFeedback.gameObject.SetActive(false);
            
            NextStep();
        }
    }

}
