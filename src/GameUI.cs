/*
 * Drives the game screen. While enabled, it subscribes to GameSceneEvents for scoring, sounds,
 * hangman pieces, the next-question button and right or wrong letter feedback, and unsubscribes
 * when disabled. LoadGameData and LoadAllAudioClips start downloads of the instructions image and
 * of each question sound into LevelSounds, counting downloads started and finished, so PlaySound
 * can hand the clips out in question order. LoadCurrentQuestion restarts a five-minute timer whose
 * expiry raises GameOver, and application pause stops and resumes that timer. It also fills
 * highscores, opens the rating panel and sends high-five requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Midelio;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;

public class GameUI : MonoBehaviour {

    public Timer Bf_Timer;
    public UILabel Result_Label;
    public TweenAlpha ResultTween;
    public AudioSource Source;
    public int Score;

    public UI2DSprite InstructionImage;
    public UI2DSprite QuestionImage;
    public string QuestionText;
    public AudioClip[] LevelSounds;
    /// <summary>
    /// Index of the next clip PlaySound takes from LevelSounds; it only increases, so each call
    /// moves on to the next question's sound.
    /// </summary>
    private int soundIndex = 0;
    public TweenAlpha pauseInstructions;

    public GameObject[] HangmanPieces;
    public GameObject ButtonNextQuestion;
    public GameObject RightWord;
    public GameObject WrongWord;

    /// <summary>
    /// Read when the application resumes: while true, resuming restarts the timer from its
    /// remaining time.
    /// </summary>
    private bool allowPauseOnStart = true;


    [HideInInspector]
    public string HangQuestion = string.Empty;
    [HideInInspector]
    private string correctAnswer = string.Empty;

    /// <summary>
    /// Coroutine handles kept so StopMainInstructionSound and PlayInstructionsSound can cancel a
    /// wait or sequence still running.
    /// </summary>
    private Coroutine mainSound;
    private Coroutine playSound;
    /// <summary>
    /// Reset to false when a question sound sequence starts and set true once a clip plays; the
    /// main sound download only assigns its clip to Source while it is false.
    /// </summary>
    private bool _playedSound;
    private GameData _currentGameData;
    private QuestionData _currentQuestion;

    public GameObject HighscoreSpinner;

    public Sprite EmptySprite;
    public Sprite HalfSprite;
    public Sprite FilledSprite;

    public UI2DSprite[] Stars;
    private int _amountRatings;
    private uint _myRating;

    private int _amountLikes;
    private int _userLiked;

    private string _myComment;
    private int _speed;

    public UILabel[] Usernames;
    public UILabel[] Highscores;

    public UIToggle High5Toggle;

    private Action _callback;

    /// <summary>
    /// _amountToLoad counts question sound downloads started and _amountFinished those ended,
    /// whether they succeeded or failed; once equal, PlaySound stops waiting for a missing clip.
    /// </summary>
    private int _amountToLoad;
    private int _amountFinished;

    private int _lastAnswer;

    public GameObject Rating_Panel;

    void OnEnable()
    {
        GameSceneEvents.OnPointsScored += PointsScored;
        GameSceneEvents.OnPlayInstructionsSound += PlayInstructionsSound;
        GameSceneEvents.OnPlayMainSound += PlayMainSound;

        GameSceneEvents.OnShowHangmanPiece += ShowHangmanPiece;
        GameSceneEvents.OnHangmanQuestion += HangmanQuestion;
        GameSceneEvents.OnShowNextQuestionButton += ShowNextQuestionButton;
        GameSceneEvents.OnRightLetter += RightLetter;
        GameSceneEvents.OnWrongLetter += WrongLetter;
    }

    void OnDisable()
    {
        GameSceneEvents.OnPointsScored -= PointsScored;
        GameSceneEvents.OnPlayInstructionsSound -= PlayInstructionsSound;
        GameSceneEvents.OnPlayMainSound -= PlayMainSound;

        GameSceneEvents.OnShowHangmanPiece -= ShowHangmanPiece;
        GameSceneEvents.OnHangmanQuestion -= HangmanQuestion;
        GameSceneEvents.OnShowNextQuestionButton -= ShowNextQuestionButton;
        GameSceneEvents.OnRightLetter -= RightLetter;
        GameSceneEvents.OnWrongLetter -= WrongLetter;
    }

    void Awake()
    {
        // Allows auto-rotation only between the two landscape orientations and starts in
        // LandscapeLeft.
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    void Start()
    {
        // The feedback words are activated but made fully transparent, so RightLetter and
        // WrongLetter only need to play their alpha tweens to show them.
        RightWord.SetActive(true);
        RightWord.GetComponent<UI2DSprite>().alpha = 0;
        WrongWord.SetActive(true);
        WrongWord.GetComponent<UI2DSprite>().alpha = 0;
    }

    private void ShowNextQuestionButton(bool b)
    {
        if (b)
        {
            ButtonNextQuestion.SetActive(true);
        } else if (!b)
        {
            ButtonNextQuestion.SetActive(false);
        }
    }

    private void RightLetter()
    {
        RightWord.GetComponent<TweenAlpha>().PlayForward();
    }

    private void WrongLetter()
    {
        WrongWord.GetComponent<TweenAlpha>().PlayForward();
    }

    /// <summary>
    /// Storing a new question also hides every piece, so the drawing starts over for each question.
    /// </summary>
    private void HangmanQuestion(string question, string answer)
    {
        HangQuestion = question;
        correctAnswer = answer;
        HideHangmanPieces();
    }

    private void HideHangmanPieces()
    {
        foreach (GameObject piece in HangmanPieces)
        {
            piece.SetActive(false);
        }
    }

    /// <summary>
    /// Requests above 5 are ignored, so at most pieces 0 to 5 are ever shown.
    /// </summary>
    private void ShowHangmanPiece(int i)
    {
        if (i <= 5)
        {
            HangmanPieces[i].SetActive(true);
        }
    }

    /// <summary>
    /// When the main clip has not arrived yet, a coroutine checks each frame until Source has a
    /// clip and then plays it; StopMainInstructionSound cancels that wait.
    /// </summary>
    public void PlayMainInstructionSound()
    {
        if (Source.clip != null)
        {
            Source.Play();
        } else
        {
            mainSound = StartCoroutine(ForcePlayMainSound());
        }
    }

    IEnumerator ForcePlayMainSound()
    {
        while (Source.clip == null)
        {
            yield return new WaitForEndOfFrame();
        }
        Source.Play();
    }

    public void StopMainInstructionSound()
    {
        Source.Stop();
        if (mainSound != null)
            StopCoroutine(mainSound);
    }

    /// <summary>
    /// Stops a sequence still running so only one question sound plays at a time.
    /// </summary>
    void PlayInstructionsSound()
    {   
        if (playSound != null)
            StopCoroutine(playSound);
        _playedSound = false;
        playSound = StartCoroutine(PlaySound());
    }

    IEnumerator PlaySound()
    {
        yield return null;
        if (soundIndex < LevelSounds.Length)
        {
            // A clip not yet loaded makes this wait every frame while downloads are still running;
            // a question without a sound, or whose download failed, is then skipped.
            while (LevelSounds[soundIndex] == null && _amountFinished < _amountToLoad)
            {
                yield return new WaitForEndOfFrame();
            }
            // The clip is assigned even when null and the index advances either way. With 3
            // questions where the second has no sound, the second call finds slot 1 empty and
            // plays nothing, and the third call plays slot 2.
            Source.clip = LevelSounds[soundIndex];
            soundIndex++;
            if (Source.clip != null)
            {
                Source.Play();
                _playedSound = true;
                // Holds for the clip length plus one second, so a 2.5 s clip keeps Source assigned
                // for 3.5 s before it is cleared.
                yield return new WaitForSeconds(Source.clip.length + 1);
            }
            // With the clip cleared, a later PlayMainInstructionSound call waits until some clip
            // is set again.
            Source.clip = null;
        }
    }

    /// <summary>
    /// Empty URLs are skipped; a downloaded main sound reaches Source only if no question sound has
    /// played yet.
    /// </summary>
    private void PlayMainSound(string clipUrl)
    {
        if (!string.IsNullOrEmpty(clipUrl))
            StartCoroutine(LoadAudioClip(clipUrl));
    }

    /// <summary>
    /// Pausing stops the timer; resuming restarts it with the time it had left, counted from the
    /// current time.
    /// </summary>
    void GamePause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            allowPauseOnStart = true;
            Bf_Timer.PauseTimer();
        } else
        {
            if (allowPauseOnStart)
            {
                Debug.Log("game paused");
                Bf_Timer.StartTimer(Bf_Timer.TimeLeft, TimerOver, DateTime.Now);
            }
            else
            {
                allowPauseOnStart = true;
            }
            
        }
    }

    public void OnApplicationPause(bool paused)
    {
        GamePause(paused);
    }

    /// <summary>
    /// Each score change pauses the timer, and the score is clamped at zero: 2 plus -5 gives 0.
    /// </summary>
    private void PointsScored(int pointsToAdd)
    {
        Bf_Timer.PauseTimer();
        Score += pointsToAdd;
        if (Score < 0)
            Score = 0;
    }

    /// <summary>
    /// Wraps the count taken from total_comments in parentheses, so 12 becomes "(12)".
    /// </summary>
    public string RatingsAmount
    {
        get { return string.Format("({0})", _amountRatings); }
    }

    public string LikesAmount
    {
        get { return string.Format("{0}", _amountLikes); }
    }

    public void LoadGameData(GameData data)
    {
        _currentGameData = data;

        _amountRatings = data.total_comments;

        _amountLikes = data.hifive_count;

        // The high-five flag must equal the string "true" exactly; any other value gives 0 and
        // leaves the toggle untouched.
        _userLiked = data.user_hifive == "true" ? 1 : 0;

        if (data.user_hifive == "true")
            High5Toggle.value = true;
        
        StartCoroutine(LoadInstructionsImage(data.resource_image));
    }

    /// <summary>
    /// Load all the levels sounds files into a list of audioclips
    /// </summary>
    /// <param name="gameData"></param>
    public void LoadAllAudioClips(GameData gameData)
    {
        // One slot per question keeps slot index equal to question order; questions without a
        // sound URL keep a null slot and are not counted in _amountToLoad.
        LevelSounds = new AudioClip[gameData.questions.Count];

        int _clipIndex = 0;
        foreach (QuestionData data in gameData.questions)
        {
            if (!string.IsNullOrEmpty(data.question_sound))
            {
                _amountToLoad++;
                StartCoroutine(LoadAudioClip(data.question_sound, _clipIndex));
            }
            _clipIndex++;
        }
    }

    IEnumerator LoadAudioClip(string url, int clipIndex)
    {
        WWW www = new WWW(url);
        yield return www;
        // Counted as finished before the result is checked, so a failed download still lets
        // PlaySound stop waiting.
        _amountFinished++;
        if (www.isDone && www.error == null)
        {
            LevelSounds[clipIndex] = www.GetAudioClip();
        }
        else
        {
            Debug.Log("We had a problem AUDIO: " + www.text + "|" + www.error);
        }
    }

    IEnumerator LoadAudioClip(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            // Skipped once a question sound has played, so a late main sound does not replace it
            // on Source.
            if (!_playedSound)
                Source.clip = www.GetAudioClip();
            
        }
        else
        {
            Debug.Log("We had a problem AUDIO: " + www.text + "|" + www.error);
        }
    }

    void TimerOver()
    {
        Debug.Log("Game UI timer over");
        GameSceneEvents.GameOver();
    }

    public void LoadCurrentQuestion(QuestionData data, int correctIndex)
    {
        // Each question clears the previous image and restarts the timer at five minutes with
        // minutes shown; expiry calls TimerOver.
        QuestionImage.sprite2D = null;
        Bf_Timer.showMinutes = true;
        Bf_Timer.StartTimer(new TimeSpan(0, 5, 0), TimerOver, DateTime.Now);
        _currentQuestion = data;
        if (!string.IsNullOrEmpty(data.question_image))
        {
            StartCoroutine(LoadQuestionImage(data.question_image));
        }
    
    }

    IEnumerator LoadNextQuestion(float timeToWait)
    {
        
        yield return new WaitForSeconds(timeToWait);
        ResultTween.PlayReverse();
        yield return new WaitForSeconds(ResultTween.duration + .2f);
        QuestionText = string.Empty;
        GameSceneEvents.NextQuestion();
    }

    /// <summary>
    /// Load the image for the current question
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    IEnumerator LoadQuestionImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        //Load image for the level from url
        if (www.isDone && www.error == null)
        {
            Texture2D _texture = www.texture;

            QuestionImage.sprite2D = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(.5f, .5f));

            // With a free aspect ratio, MakePixelPerfect sizes the widget to the texture; locking
            // the ratio to height then setting height 130 scales the width to match, so a 400×200
            // image ends 260×130.
            QuestionImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            QuestionImage.MakePixelPerfect();
            QuestionImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            QuestionImage.height = 130;
        }
        else
        {
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
    }

    /// <summary>
    /// Load the image for the instructions at the beginning of the level
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    IEnumerator LoadInstructionsImage(string url)
    {

        WWW www = new WWW(url);
        yield return www;
        //Load image for the level from url
        if (www.isDone && www.error == null)
        {
            Texture2D _texture = www.texture;

            InstructionImage.sprite2D = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(.5f, .5f));

            // Same sizing as the question image with height 360, so a 400×200 image ends 720×360.
            InstructionImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            InstructionImage.MakePixelPerfect();
            InstructionImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            InstructionImage.height = 360;
        }
        else
        {
            Debug.Log("We had a problem: " + www.text + "|" + www.error);
        }
    }

    /// <summary>
    /// Entries are written in list order and ranked from 1, e.g. "1. name"; the list may not hold
    /// more entries than Usernames and Highscores have labels. The spinner is hidden afterwards
    /// when assigned.
    /// </summary>
    public void SetHighscore(List<ScoreData> highscoreData)
    {
        int i = 0;

        foreach (ScoreData data in highscoreData)
        {
            int _rank = i + 1;
            Usernames[i].text = string.Format("{0}. {1}", _rank, data.user);
            Highscores[i].text = data.score.ToString();
            i++;
        }

        if (HighscoreSpinner != null)
            HighscoreSpinner.SetActive(false);
    }

    public void Rating()
    {
        // Opens the rating panel under "UI Root" with the stored rating, comment and the current
        // game id.
        var _panelObj = NGUITools.AddChild(GameObject.Find("UI Root"), Rating_Panel);
        _panelObj.GetComponent<RateController>().LoadRatePanel(_myRating, _myComment, Globals.GetGameID(), true);
    }

    private void ApplyRating(float rating)
    {
    }

    public void High5()
    {
        GameEvents.ShowSpinner(true);
        SubmitHigh5();
    }

    /// <summary>
    /// Also the retry path: a token failure in High5Callback calls this again, which resends the
    /// request.
    /// </summary>
    public void SubmitHigh5()
    {
        GameEvents.ShowSpinner(true);
        Dictionary<string, object> parms = new Dictionary<string, object>();
        parms.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEND_HIFIVE);
        parms.Add(WebKeys.GAME_ID, Globals.GetGameID());
        bool token = GeniuSingleton<WebAPI>.Instance.Request(parms, High5Callback);
    }

    IEnumerator High5Callback(WWW response)
    {
        yield return response;

        GameEvents.ShowSpinner(false);

        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            SubmitHigh5();
            yield break;
        }

        // The local like count follows the toggle's current state, so on adds one and off
        // subtracts one.
        if (High5Toggle.value)
            _amountLikes++;
        else
            _amountLikes--;
    }

}
