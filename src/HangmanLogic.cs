using System;
using UnityEngine;
using Midelio;

/// <summary>
/// Tracks the hidden answer, reveals matching characters, and ends the question once every
/// character is revealed.
/// </summary>
public class HangmanLogic : MonoBehaviour {

    public GameObject LetterKeys;
    public GameObject NumberKeys;
    public GameObject RightAnswerIs;

    public string HangQuestion = string.Empty;
    public string CorrectAnswer = string.Empty;
    public string AnswerToShow = string.Empty;

    private string[] _answerToShow;
    private char[] answerArray;
    private int revealedCount; // number of revealed characters in the answer, spaces included
    
    void OnEnable()
    {
        GameSceneEvents.OnHangmanQuestion += HangmanQuestion;
        GameSceneEvents.OnPressHangKey += PressHangKey;
        GameSceneEvents.OnShowRightAnswer += ShowRightAnswer;
        RightAnswerIs.SetActive(false);
    }

    void OnDisable()
    {
        GameSceneEvents.OnHangmanQuestion -= HangmanQuestion;
        GameSceneEvents.OnPressHangKey -= PressHangKey;
        GameSceneEvents.OnShowRightAnswer -= ShowRightAnswer;
    }

    void ShowRightAnswer()
    {
        AnswerToShow = CorrectAnswer;
        RightAnswerIs.SetActive(true);
    }

    public void BtnNextQuestion()
    {
        GameSceneEvents.NextQuestion();
        OldAdminPanels.GameController.CanPressKeys = true;
    }

    void HangmanQuestion(string question, string answer)
    {
        RightAnswerIs.SetActive(false);
        HangQuestion = question;
        CorrectAnswer = answer;
        // Upper-cases the answer so that key presses, which send upper-case values, can match it.
        CorrectAnswer = CorrectAnswer.ToUpper();

        answerArray = CorrectAnswer.ToCharArray();

        CheckSlashes(CorrectAnswer);

        // One more slot than the answer has; the extra slot stays null and adds nothing when the
        // strings are joined.
        _answerToShow = new string[answerArray.Length +1 ];

        FillWordWithSlashes();

        // Both keyboards are switched on so their keys receive the reset event, then the number
        // keyboard is hidden again.
        LetterKeys.SetActive(true);
        NumberKeys.SetActive(true);

        GameSceneEvents.ResetButtonValues();
        NumberKeys.SetActive(false);
    }

    private void CheckSlashes(string fullString)
    {
        // Split string on spaces (this will separate all the words).
        string[] _words = fullString.Split(' ');

        // the spaces between words count as already revealed
        revealedCount = (_words.Length -1);

        Debug.Log("Empty spaces in this answer: " + revealedCount);
    }
    /// <summary>
    /// The player has click a key on the hangman gui
    /// </summary>
    /// <param name="keyPressed"></param>
    void PressHangKey(string keyPressed)
    {
        CheckIfLetterInArray(keyPressed);
    }

    /// <summary>
    /// Check if what the player pressed is in the answer array
    /// </summary>
    /// <param name="keyPressed"></param>
    private void CheckIfLetterInArray(string keyPressed)
    {
        // need to check the length of answer array and number of "slashes" 
        // whether the answer is "found" is determined by combining the answerarray length 
        // and the modified "answer string to show" so that when the answer is revealed it matches
        int _letterFound = 0;
        for (int i=0; i < answerArray.Length; i++)
        {
            if (answerArray[i].ToString() == keyPressed.ToString())
            {
                _letterFound++;
                // Counts every position that matches, so a repeated letter counts once for each
                // place it appears.
                revealedCount++;
                _answerToShow[i] = answerArray[i].ToString();
                FillWordWithLetters();
            }
        }

        if (_letterFound == 0)
        {
            GameSceneEvents.WrongLetter();
        }
        else
        {
            GameSceneEvents.RightLetter();
            // The question is solved when the revealed count equals the answer length, spaces
            // included.
            if (revealedCount == answerArray.Length)
            {
                // if the answer length is the same as the player found number let NEXT LEVEL expose
                // do not allow the user to put any more keys until they press the "next question" button
                OldAdminPanels.GameController.CanPressKeys = false;
                revealedCount = 0;
                GameSceneEvents.ShowNextQuestionButton(true);
                GameSceneEvents.PointsScored(1);
            }
        }
    }

    /// <summary>
    /// Called once when a new level loads, iterate through string array to put slashes in where needed
    /// </summary>
    private void FillWordWithSlashes()
    {
        AnswerToShow = string.Empty;
        for (int i = 0; i < answerArray.Length; i++)
        {
            if (answerArray[i] == ' ')
            {
                _answerToShow[i] = " ";
            }
            else
            {
                _answerToShow[i] = "_";
            }

        }
        for (int i= 0; i < _answerToShow.Length; i++)
        {
            AnswerToShow += _answerToShow[i];
        }
    }

    /// <summary>
    /// Called every time a player finds a letter, iterate thru string of slashes and add letters to the empty space
    /// </summary>
    private void FillWordWithLetters()
    {
        AnswerToShow = string.Empty;
        for (int i = 0; i < _answerToShow.Length; i++)
        {
            AnswerToShow += _answerToShow[i];
        }
    }
}
