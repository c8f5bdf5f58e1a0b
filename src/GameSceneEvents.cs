/*
 * A static event hub through which scene scripts signal one another without holding references to
 * each other. Each event is a public static delegate field paired with a raise method of the same
 * name minus the On prefix. Listeners attach with += and detach with -=, as GameController does in
 * OnEnable and OnDisable. A raise method calls the delegate only when at least one handler is
 * attached, so raising an event nobody listens to does nothing. Because the fields are static,
 * subscriptions outlive scene loads until removed, and assigning with = instead of += replaces
 * every handler already attached.
 */
using UnityEngine;


public static class GameSceneEvents
{
    #region Hangman Game Events
    /// <summary>
    /// Public field, so any script can subscribe here; ShowRightAnswer invokes every attached
    /// handler in the order they were added.
    /// </summary>
    public static System.Action OnShowRightAnswer;
    public static void ShowRightAnswer()
    {
        if(OnShowRightAnswer != null)
        {
            OnShowRightAnswer();
        }
    }

    /// <summary>
    /// GameController raises this with false at the start of the game and before each new question,
    /// to hide the button.
    /// </summary>
    public static System.Action<bool> OnShowNextQuestionButton;
    public static void ShowNextQuestionButton(bool b)
    {
        if (OnShowNextQuestionButton != null)
        {
            OnShowNextQuestionButton(b);
        }
    }

    /// <summary>
    /// GameController raises this after the sixth wrong letter, together with ShowRightAnswer.
    /// </summary>
    public static System.Action OnResetButtonValues;
    public static void ResetButtonValues()
    {
        if(OnResetButtonValues != null)
        {
            OnResetButtonValues();
        }
    }

	public static System.Action<string> OnPressHangKey;
	public static void PressHangKey(string s)
	{
		if (OnPressHangKey != null) 
		{
			OnPressHangKey (s);
		}
	}

    /// <summary>
    /// GameController passes the question text (description, else title, else empty) and the text
    /// of the question's first answer.
    /// </summary>
    public static System.Action<string, string> OnHangmanQuestion;
    public static void HangmanQuestion(string question, string answer)
    {
        if (OnHangmanQuestion != null)
        {
            OnHangmanQuestion(question, answer);
        }
    }

    /// <summary>
    /// GameController passes the wrong-letter count before it increments it, so a question yields
    /// piece indices 0 through 5 at most.
    /// </summary>
    public static System.Action<int> OnShowHangmanPiece;
    public static void ShowHangmanPiece(int i)
    {
        if (OnShowHangmanPiece != null)
        {
            OnShowHangmanPiece(i);
        }
    }

    /// <summary>
    /// GameController subscribes with a handler whose body is empty.
    /// </summary>
    public static System.Action OnRightLetter;
    public static void RightLetter()
    {
        if(OnRightLetter != null)
        {
            OnRightLetter();
        }
    }

    /// <summary>
    /// GameController counts each raise as one wrong letter on the current question; the sixth one
    /// ends the question.
    /// </summary>
    public static System.Action OnWrongLetter;
    public static void WrongLetter()
    {
        if(OnWrongLetter != null)
        {
            OnWrongLetter();
        }
    }

    public static System.Action OnPlayInstructionsSound;
    public static void PlayInstructionsSound()
    {
        if (OnPlayInstructionsSound != null)
        {
            OnPlayInstructionsSound();
        }
    }

	public static System.Action<string> OnPlayMainSound;
	public static void PlayMainSound(string url)
	{
		if(OnPlayMainSound != null)
		{
			OnPlayMainSound(url);
		}
	}

	public static System.Action OnPlayerRightAnswer;
	public static void PlayerRightAnswer()
	{
		if(OnPlayerRightAnswer != null)
		{
			OnPlayerRightAnswer();
		}
	}

	public static System.Action<int> OnPlayerScores;
	public static void PlayerScores(int score)
	{
		if(OnPlayerScores != null)
		{
			OnPlayerScores(score);
		}
	}

	public static System.Action OnPlayerLoseLife;
	public static void PlayerLoseLife()
	{
        if (OnPlayerLoseLife != null)
		{
			OnPlayerLoseLife();
		}
	}

	public static System.Action<bool> OnPlayerDies;
	public static void PlayerDies(bool value)
	{
		if (OnPlayerDies != null)
		{
			OnPlayerDies(value);
		}
	}

    public static System.Action<bool> OnShowSpinner;
    public static void ShowSpinner(bool value)
    {
        if (OnShowSpinner != null)
        {
            OnShowSpinner(value);
        }
    }

    /// <summary>
    /// Carries a uint and a string named date, passed through unchanged.
    /// </summary>
    public static System.Action<uint, string> OnLOAssigned;
    public static void LOAssigned(uint value, string date)
    {
        if (OnLOAssigned != null)
        {
            OnLOAssigned(value, date);
        }
    }

    public static System.Action OnReadingBenchmarkChanged;
    public static void ReadingBenchmarkChanged()
    {
        if (OnReadingBenchmarkChanged != null)
            OnReadingBenchmarkChanged();
    }

    public static System.Action OnKidAdded;
    public static void KidAdded()
    {
        if (OnKidAdded != null)
            OnKidAdded();
    }

    public static System.Action OnTookDamage;
    public static void TookDamage()
    {
        if (OnTookDamage != null)
            OnTookDamage();
    }

    /// <summary>
    /// GameController raises this with -1 when a question is lost after six wrong letters.
    /// </summary>
    public static System.Action<int> OnPointsScored;
    public static void PointsScored(int points)
    {
        if (OnPointsScored != null)
            OnPointsScored(points);
    }

    public static System.Action OnRockHit;
    public static void RockHit()
    {
        if (OnRockHit != null)
        {
            OnRockHit();
        }
    }

    /// <summary>
    /// GameController handles this by advancing to the next question, or by ending the game when
    /// none is left.
    /// </summary>
    public static System.Action OnNextQuestion;
    public static void NextQuestion()
    {
        if (OnNextQuestion != null)
        {
            OnNextQuestion();
        }
    }

    public static System.Action OnShowResult;
    public static void ShowResult()
    {
        if (OnShowResult != null)
        {
            OnShowResult();
        }
    }

    public static System.Action OnPlayCorrectSound;
    public static void PlayCorrectSound()
    {
        if (OnPlayCorrectSound != null)
        {
            OnPlayCorrectSound();
        }
    }

    /// <summary>
    /// GameController raises this while it moves on to the next question, before it increments the
    /// question index.
    /// </summary>
    public static System.Action OnNextLetterLoaded;
    public static void NextLetterLoaded()
    {
        if (OnNextLetterLoaded != null)
        {
            OnNextLetterLoaded();
        }

    }

    public static System.Action OnGameStarted;

    public static void GameStarted()
    {
        if (OnGameStarted != null)
        {
            OnGameStarted();
        }
    }

    /// <summary>
    /// GameController handles this by submitting the score, marking the game complete and showing
    /// the leaderboard.
    /// </summary>
    public static System.Action OnGameOver;
    

    public static void GameOver()
    {
        if (OnGameOver != null)
        {
            // Logged only when there is a subscriber, so no log line appears if the event is
            // raised with nobody listening.
            Debug.Log("Game over event called");
            OnGameOver();
        }
    }

    public static System.Action OnGameFinished;

    public static void GameFinished()
    {
        if (OnGameFinished != null)
        {
            OnGameFinished();
        }
    }

    public static System.Action OnSuperpower;

    public static void Superpower()
    {
        if (OnSuperpower != null)
        {
            OnSuperpower();
        }
    }

    public static System.Action<float> OnSpeedup;
    public static void Speedup(float value)
    {
        if(OnSpeedup != null)
        {
            OnSpeedup(value);
        }
    }

    public static System.Action<string> OnObjectSpawned;
    public static void ObjectSpawned(string name)
    {
        if (OnObjectSpawned != null)
        {
            OnObjectSpawned(name);
        }
    }

    public static System.Action<bool> OnSpawnObjects;
    public static void SpawnObjects(bool value)
    {
        if(OnSpawnObjects != null)
        {
            OnSpawnObjects(value);
        }
    }

    public static System.Action OnWrongAnswer;
    public static void WrongAnswer()
    {
        if (OnWrongAnswer != null)
        {
            OnWrongAnswer();
        }
    }

    public static System.Action OnGameCreated;
    public static void GameCreated()
    {
        if (OnGameCreated != null)
        {
            OnGameCreated();
        }

    }

    /// <summary>
    /// GameController handles this by fetching the game information again.
    /// </summary>
    public static System.Action OnSubmitRating;
    public static void SubmitRating()
    {
        if(OnSubmitRating != null)
        {
            OnSubmitRating();
        }
    }

    
    #endregion


    /// <summary>
    /// Declared outside the region that groups the game events, but it follows the same
    /// null-checked raise pattern.
    /// </summary>
    public static System.Action<string> OnAvatarUrlUpdated;
    public static void AvatarUrlUpdated(string url)
    {
        if(OnAvatarUrlUpdated != null)
        {
            OnAvatarUrlUpdated(url);
        }
    }


}
