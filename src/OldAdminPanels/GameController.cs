/*
 * Drives one session of the hangman quiz on a MonoBehaviour. Start decides between online and
 * stand-alone play from the game id in Globals; online it asks WebAPI for the game information and
 * its callback parses GameData, while stand-alone it builds placeholder questions. StartGame shows
 * the first question, wrong letters arrive through GameSceneEvents, and after six the answer is
 * revealed and the next question follows three seconds later through the NextQuestion event. Once
 * the index passes the last question, GameOver submits the score and marks the game complete
 * (online only) and shows the leaderboard. The stand-alone flag lives in PlayerPrefs under "Stand
 * Alone" and is read back on every check, and each web callback re-sends its request when the
 * token check reports a refresh.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using SybeNex;
using SybeNex.Models;
using SybeNex.Utility;
using SybeNex.Net;

namespace OldAdminPanels
{
    public class GameController : MonoBehaviour
    {
        #region Properties

        public GameObject HomePanel;

        /// <summary>
        /// Static, so it is shared by all instances. It is cleared after the sixth wrong letter and
        /// set again by DelayedNextQuestion and LoadNextQuestion.
        /// </summary>
        public static bool CanPressKeys = true;
        /// <summary>
        /// Checked by SubmitUserScore so the score goes out at most once; set true only after a
        /// submit response that is not a token failure, and false on a null response.
        /// </summary>
        private bool didSubmitScore = false;

        [HideInInspector]
        public string LevelInstructions;

        public string LevelFishtext;
        public string LevelDirection;

        /// <summary>
        /// Wrong letters on the current question; it resets to 0 on each new question.
        /// </summary>
        private int _wrongLetters;

        public GameUI Game_Interface;
        public GameObject Leaderboard;
        public GameObject GamePanel;
        public GameObject LevelInstructionsPanel;

        private HighScoresData _highScores;

        private QuestionData _currentQuestion;

        private GameData _currentGameData;

        /// <summary>
        /// Index into _questionsList of the question on screen; OnFetchGameInfo resets it to 0 and
        /// MoveOntoNextQuestion increments it before its bounds check.
        /// </summary>
        private int _currentQuestionIndex = 0;

        private int _indexOfCorrectAnswer;
        public int playerLives = 3;

        private List<QuestionData> _questionsList = new List<QuestionData>();

        #endregion

        #region Event Handlers

        /// <summary>
        /// The events are static and outlive this component, so the handlers are added on enable
        /// and removed in OnDisable; without the removal, raising an event would still call into a
        /// disabled or destroyed controller.
        /// </summary>
        private void OnEnable()
        {
            GameSceneEvents.OnNextQuestion += MoveOntoNextQuestion;
            GameSceneEvents.OnGameOver += GameOver;
            GameSceneEvents.OnSubmitRating += ReloadRating;
            GameSceneEvents.OnRightLetter += RightLetter;
            GameSceneEvents.OnWrongLetter += WrongLetter;
        }

        private void OnDisable()
        {
            GameSceneEvents.OnNextQuestion -= MoveOntoNextQuestion;
            GameSceneEvents.OnGameOver -= GameOver;
            GameSceneEvents.OnSubmitRating -= ReloadRating;
            GameSceneEvents.OnRightLetter -= RightLetter;
            GameSceneEvents.OnWrongLetter -= WrongLetter;

        }

        public void GamePause()
        {
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only stand-alone play gets placeholder questions; online play fills the list in
        /// OnFetchGameInfo.
        /// </summary>
        private void InitializeImportantThings()
        {
            if(StandAlonePlay())
            {
                AddPlaceHolderQuestions();
            }
        }

        private void AddPlaceHolderQuestions()
        {
            // FAKE question list - debug only
            string basicQuestion = "Placeholder question";
            int numOfQuestions = 3;

            // One question object, id 4 with the single answer "placeholder", is built and added
            // to the list on every loop pass.
            QuestionData placeHolderQuestion = new QuestionData();
            placeHolderQuestion.id = 4;
            placeHolderQuestion.answer.Add(new AnswerData { text = "placeholder" });
            _questionsList = new List<QuestionData>();
            for (int i = 0; i < numOfQuestions; i++)
            {
                placeHolderQuestion.description = basicQuestion + (i + 1).ToString();
                _questionsList.Add(placeHolderQuestion);
            }

            // Sets the current question to the first list entry so LoadNextQuestion has something
            // to show once StartGame runs.
            _currentQuestion = new QuestionData();
            _currentQuestion = _questionsList[0];
        }

        /// <summary>
        /// The spinner is shown before the fetch and hidden by whichever branch finishes loading.
        /// StandAlonePlay(false) clears a flag left in PlayerPrefs before FetchGameInformation sets
        /// it again from the game id, and GameStarted is raised at once, without waiting for an
        /// online response.
        /// </summary>
        private void Start()
        {
            GameEvents.ShowSpinner(true);
            StandAlonePlay(false);
            FetchGameInformation();
			GameSceneEvents.GameStarted ();
        }

        private void RightLetter()
        {
            
        }
        /// <summary>
        /// The piece index is sent before the increment, so wrong letters one to six show pieces 0
        /// to 5. On the sixth, keys are locked, one point is taken away, the answer is revealed,
        /// and DelayedNextQuestion runs three seconds later. Invoke finds that method by its name
        /// string, so renaming it breaks the delay without a compile error.
        /// </summary>
        private void WrongLetter()
        {
            GameSceneEvents.ShowHangmanPiece(_wrongLetters);
            _wrongLetters++;
            if (_wrongLetters == 6)
            {
                CanPressKeys = false;
                GameSceneEvents.PointsScored(-1);
                GameSceneEvents.ShowRightAnswer();
                GameSceneEvents.ResetButtonValues();
                Invoke("DelayedNextQuestion", 3);
            }

        }

        /// <summary>
        /// Raising NextQuestion reaches this controller's MoveOntoNextQuestion through its
        /// subscription, and keys are unlocked only after that.
        /// </summary>
        private void DelayedNextQuestion()
        {
            GameSceneEvents.NextQuestion();
            CanPressKeys = true;
        }

        /// <summary>
        /// Any stored value above zero counts as stand-alone; a missing key reads as 0, which means
        /// online.
        /// </summary>
        private bool StandAlonePlay()
        {
            int statAloneInt = 0; // default is false

            statAloneInt = PlayerPrefs.GetInt("Stand Alone");

            if (statAloneInt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Writes 1 or 0 to the same PlayerPrefs key that the parameterless overload reads.
        /// </summary>
        private void StandAlonePlay(bool value)
        {
            if (value)
            {
                PlayerPrefs.SetInt("Stand Alone", 1);
            }
            else
            {
                PlayerPrefs.SetInt("Stand Alone", 0);
            }
        }


        /// <summary>
        /// Populates the game data and sets up the first question
        /// </summary>
        private void FetchGameInformation()
        {
            // A game id equal to the default value means none was set (assignment.OnClick sets one
            // before loading the scene), so play switches to stand-alone.
            if (Globals.GetGameID() == Globals.DEFAULT_NUMERIC_VALUE)
            {
                Debug.LogWarning("Cannot start game with an invalid game id! switching to stand alone");
                // No game id was sent, we're going to attempt a stand alone play
                StandAlonePlay(true);
            }
            else
            {
                StandAlonePlay(false);
            }

            if (StandAlonePlay() == false)
            {
                // Online path: the spinner stays up until OnFetchGameInfo hides it.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_GAME_INFO);
                parameters.Add(WebKeys.GAME_ID, Globals.GetGameID());
                bool successfulSend = GeniuSingleton<WebAPI>.Instance.Request(parameters, OnFetchGameInfo);
                
            }
            else
            {
                // Stand-alone path: placeholders are ready at once, so the spinner is hidden here.
                InitializeImportantThings();
                GameEvents.ShowSpinner(false);
            }



        }

        private IEnumerator OnFetchGameInfo(WWW response)
        {
            // Waits for the download to finish before reading the response.
            yield return response;
            if (response == null)
            {
                Debug.LogError("an error has occurred");
                yield break;
            }

            if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
            {
                // Token was expired but the new one was fetched, we need to retry the call
                Debug.Log("Signature expired, retrying search game");
                // Starts over through FetchGameInformation, which sends a new request with the
                // same callback.
                FetchGameInformation();
                yield break;
            }

            Debug.Log(response.text);

            _currentGameData = JsonUtility.FromJson<GameData>(response.text);

			// Audio clips are loaded before the question count is checked, so this happens even
			// for a game with no questions.
			Game_Interface.LoadAllAudioClips(_currentGameData);

            _questionsList = _currentGameData.questions;
            _currentQuestionIndex = 0;

            // With an empty list, the current question and instructions keep their previous
            // values, but the spinner is still hidden below.
            if (_questionsList.Count > 0)
            {
                _currentQuestion = _questionsList[_currentQuestionIndex];

                LevelInstructions = _currentGameData.description;

                Game_Interface.LoadGameData(_currentGameData);
            }
            GameEvents.ShowSpinner(false);
	        
        }

        /// <summary>
        /// An empty list ends the game at once, while a null list only logs a warning.
        /// </summary>
        public void checkValidGame()
        {
            if (_questionsList != null)
            {
                if (_questionsList.Count <= 0)
                {
                    Debug.Log("CheckValidGame calling game over");
                    GameOver();
                }
            }
            else
            {
                Debug.LogWarning("_QuestionList was never populated");
            }
        }

		/// <summary>
		/// Shows the question at the current index (0 after a fetch) without advancing it, unlike
		/// MoveOntoNextQuestion.
		/// </summary>
		public void StartGame()
		{
            GameSceneEvents.ShowNextQuestionButton(false);
            GameSceneEvents.PlayInstructionsSound();
            HomePanel.SetActive(false);
            GamePanel.SetActive(true);
            
			LoadNextQuestion ();
            
            
            

		}

        /// <summary>'
        /// Called when the game timer finishes
        /// </summary>
        private void TimerOver()
        {
            Debug.Log("Timer over");
			GameSceneEvents.GameOver();
        }


        /// <summary>
        /// The index is incremented before the bounds check, so with three questions, moving on
        /// from index 2 gives 3, 3 &lt; 3 fails and the game ends. This path does not unlock keys;
        /// DelayedNextQuestion does that after raising NextQuestion.
        /// </summary>
        private void MoveOntoNextQuestion()
        {
            GameSceneEvents.PlayInstructionsSound();
            GameSceneEvents.ShowNextQuestionButton(false);
            _wrongLetters = 0;

            GameSceneEvents.NextLetterLoaded();
            _currentQuestionIndex++;
            // Determine if we're at the final question, if so, then show the result screen
            if (_currentQuestionIndex < _questionsList.Count)
            {

                
                _currentQuestion = _questionsList[_currentQuestionIndex];

                LevelInstructions = _currentQuestion.description;
                LevelDirection = _currentQuestion.description;

                //Load next question
                Debug.Log("LoadNextQuestion _ Question: " + _currentQuestion.description);
                Debug.Log("LoadNextQuestion _ Answer: " + _currentQuestion.answer);


                // Question text falls back from description to title to the empty string.
                string q = string.Empty;
                if (!string.IsNullOrEmpty(_currentQuestion.description))
                {
                    q = _currentQuestion.description;
                }
                else if (!string.IsNullOrEmpty(_currentQuestion.title))
                {
                    q = _currentQuestion.title;
                }

                // Needs at least one answer on the question, or answer[0] throws.
                GameSceneEvents.HangmanQuestion(q, _currentQuestion.answer[0].text);

                Game_Interface.LoadCurrentQuestion(_currentQuestion, _indexOfCorrectAnswer);

                

            }
            else
            {
                GameOver();



            }
            
            
        }




        /// <summary>
        /// Re-shows the question at the current index and resets the per-question state; an index
        /// already past the end does nothing.
        /// </summary>
        private void LoadNextQuestion()
        {
			if (_questionsList != null) {
				if (_currentQuestionIndex < _questionsList.Count) {
					Debug.Log ("LoadNextQuestion _ Question: " + _currentQuestion.description);
					Debug.Log ("LoadNextQuestion _ Answer: " + _currentQuestion.answer);
                    Debug.Log("Image: " + _currentQuestion.question_image + " _ Sound: " + _currentQuestion.question_sound);
                    string q = string.Empty;
                    if(!string.IsNullOrEmpty(_currentQuestion.description))
                    {
                        q = _currentQuestion.description;
                    }
                    else if(!string.IsNullOrEmpty(_currentQuestion.title))
                    {
                        q = _currentQuestion.title;
                    }

                    GameSceneEvents.HangmanQuestion(q, _currentQuestion.answer[0].text);

                    CanPressKeys = true;
                    _wrongLetters = 0;

                    Game_Interface.LoadCurrentQuestion(_currentQuestion, _indexOfCorrectAnswer);
				}
			} else {
				Debug.Log ("loading bogus questions");
			}
        }

        /// <summary>
        /// Called when the user is out of lives
        /// </summary>
        private void GameOver()
        {
            if (StandAlonePlay() == false)
            {
                SubmitUserScore();
                MarkComplete();
            }
            Leaderboard.SetActive(true);
        }

        /// <summary>
        /// Public entry point, also called again by OnGetHighScores when the token has to be
        /// refreshed.
        /// </summary>
        public void GetHighScores()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_SCORES);
            parameters.Add(WebKeys.GAME_ID, Globals.GetGameID());
            bool successfulSend = GeniuSingleton<WebAPI>.Instance.Request(parameters, OnGetHighScores);
            if (!successfulSend)
            {
                GameEvents.ShowSpinner(false);
            }


        }

        /// <summary>
        /// This will send a message to the backend that we have completed the game
        /// </summary>
        public void MarkComplete()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_COMPLETE_ASSIGNMENT);
            parameters.Add(WebKeys.RESOURCE_ID, Globals.GetGameID());

            bool successfulSend = GeniuSingleton<WebAPI>.Instance.Request(parameters, OnMarkComplete);
            if (!successfulSend)
            {
                GameEvents.ShowSpinner(false);
            }
        }

        /// <summary>
        /// Only null responses and token refreshes are handled; the response body is otherwise not
        /// read.
        /// </summary>
        private IEnumerator OnMarkComplete(WWW response)
        {
            yield return response;

            if (response == null)
            {
                Debug.LogError("An error ocurred when marking resource complete");
                yield break;
            }

            if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
            {
                // Token was expired but the new one was fetched, we need to retry the call
                Debug.Log("Signature expired, retrying scored");
                MarkComplete();
                yield break;
            }
        }

        /// <summary>
        /// After a good submit, high scores are requested with the same parameters GetHighScores
        /// uses, so the leaderboard shows the new score.
        /// </summary>
        private IEnumerator OnSubmitScore(WWW response)
        {
            yield return response;

            if (response == null)
            {
                didSubmitScore = false;
                Debug.LogError("An error ocurred when submitting score");
                yield break;
            }

            if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
            {
                // Token was expired but the new one was fetched, we need to retry the call
                Debug.Log("Signature expired, retrying scored");
                SubmitUserScore();
                yield break;
            }

            didSubmitScore = true;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_SCORES);
            parameters.Add(WebKeys.GAME_ID, Globals.GetGameID());
            bool successfulSend = GeniuSingleton<WebAPI>.Instance.Request(parameters, OnGetHighScores);
            if (!successfulSend)
            {
                GameEvents.ShowSpinner(false);
            }

        }

        /// <summary>
        /// The scores are copied in reverse order, so a server list [a, b, c] reaches SetHighscore
        /// as [c, b, a].
        /// </summary>
        private IEnumerator OnGetHighScores(WWW response)
        {
            
            yield return response;

            if (response == null)
            {
                Debug.LogError("An error ocurred when submitting score");
                yield break;
            }

            if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
            {
                // Token was expired but the new one was fetched, we need to retry the call
                Debug.Log("Signature expired, retrying scored");
                GetHighScores();
                yield break;
            }

            _highScores = JsonUtility.FromJson<HighScoresData>(response.text);
            Debug.Log("hifh________________________________ scores data = " + response.text);
            List<ScoreData> scores = new List<ScoreData>();
            for (int i = _highScores.scores.Count - 1; i >= 0; i--)
            {
                scores.Add(_highScores.scores[i]);
            }

            Game_Interface.SetHighscore(scores);


        }


        /// <summary>
        /// The score is read from the UI component and cast to uint before it is sent.
        /// </summary>
        public void SubmitUserScore()
        {
            // Only attempt to submit score if the user hasn't previously submit it this round
            // Also, check if stand alone play is on. If it is, then we don't want to save the score
            if (didSubmitScore == false && StandAlonePlay() == false)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_SCORE);
                parameters.Add(WebKeys.GAME_ID, Globals.GetGameID());
                parameters.Add(WebKeys.SCORE, (uint)Game_Interface.Score);

                bool successfulSend = GeniuSingleton<WebAPI>.Instance.Request(parameters, OnSubmitScore);
                if (!successfulSend)
                {
                    GameEvents.ShowSpinner(false);
                }
            }


        }

        /// <summary>
        /// Fetching again re-runs OnFetchGameInfo, which resets the question index to 0 and loads
        /// the game data into the UI once more.
        /// </summary>
        private void ReloadRating()
        {
            FetchGameInformation();
        }
        #endregion
    }
}
