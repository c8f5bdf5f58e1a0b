// 04_Game: the balloon quiz, hangman and the game's own login screen.
// Each game and its questions are made through the server API, as CreateGameController and CreateQuestionsController
// send them; the player arrives through the 01_Start login and a card's click (the game id), then the test builds
// the 04_Game scene as it would hold the game.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact owns a Host inside a using block, registers its users and makes games through
/// Host.Call, signs in with Arrive, and loads 04_Game through Open with a builder that wires the
/// scene's components by field name through Host.Make and Host.Set.
/// </summary>
public class QuizTests
{
    // ---- setup through the server API ----

    // A tenth of a second of 16-bit mono sound at 8 kHz.
    static string Wav()
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        // A standard 44-byte PCM WAV header. The RIFF size 36 + 1600 covers the rest of the header
        // plus the data. The fmt chunk is 16 bytes long, with format 1 (PCM) and one channel. It
        // holds 8000 samples a second, a byte rate of 16000 (8000 × 2 bytes), a block align of 2
        // and 16 bits per sample.
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + 1600); w.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1);
        w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write(Encoding.ASCII.GetBytes("data")); w.Write(1600);
        // 1600 zero bytes are 800 silent 16-bit samples, which is 0.1 s at 8000 samples a second.
        // This matches the data size written above.
        w.Write(new byte[1600]);
        // Returned as base64 because the API takes audio in base64_audio fields.
        return Convert.ToBase64String(s.ToArray());
    }

    /// <summary>
    /// One picture, encoded once and sent as the icon of every game and question made by MakeGame.
    /// </summary>
    static readonly string Png = Convert.ToBase64String(PlatformServer.Store.BlankPng(16, 8));

    // A game of the signed-in teacher; each question is (text, right answer, wrong answer), with a picture and a recording.
    static int MakeGame(Host host, string token, params string[] questions)
    {
        JToken game = host.Call("POST", "/api/create_resource/", token, null, new JObject { ["title"] = "Animals", ["description"] = "Name them",
            ["type_id"] = 1, ["game_id"] = 6, ["language_id"] = "1", ["base64_icon"] = Png, ["base64_audio"] = Wav() }.ToString());
        // The returned resource_id is the game id used in the question, score, hi-five and
        // assignment URLs and passed to Arrive.
        int id = (int)game["resource_id"];
        // Only whole triples are read, and one or two trailing strings are ignored. Six strings
        // give i = 0 and 3, so the orders are 1 and 2.
        for (int i = 0; i + 2 < questions.Length; i += 3)
        {
            // Each question carries exactly one correct and one incorrect answer, so the quiz
            // shows two answer balloons and hangman has one word to guess.
            host.Call("POST", "/api/create_question/" + id + "/", token, null, new JObject { ["title"] = questions[i], ["description"] = questions[i],
                ["question_type"] = "data", ["answer_type"] = "single", ["difficulty_level"] = "easy", ["order"] = i / 3 + 1,
                ["correct_answers"] = new JArray(new JObject { ["text"] = questions[i + 1] }), ["incorrect_answers"] = new JArray(new JObject { ["text"] = questions[i + 2] }),
                ["message"] = "Correct!", ["incorrect_answer_message"] = "Incorrect!", ["base64_icon"] = Png, ["base64_audio"] = Wav() }.ToString());
        }
        return id;
    }

    // 01_Start logs the player in (stored credentials, or none) and a game card's click stores the game id.
    static void Arrive(Host host, string user, string password, int gameId)
    {
        // A null user stores no credentials, so the start scene finds no stored login. OpenLogin
        // uses this when signedIn is false.
        if (user != null)
            Globals.SetUserCredentials(user, password);
        SplashController splash = host.BuildStart();
        // Twenty frames pass in 01_Start before Play is called.
        StandIn.RunFrames(20);
        splash.Play();
        // RunUntil returns false if the scene never changes, and the assert then fails the test
        // before any game id is set.
        Assert.True(Host.RunUntil(() => Host.Scene != "01_Start"));
        // The id is set only after leaving 01_Start. The cast to uint turns the -1 used by the
        // placeholder test into 4294967295.
        Globals.SetGameID((uint)gameId);
    }

    static void Open(Action build)
    {
        // The builder is stored under the scene name before loading, so every later load of
        // 04_Game runs it again. The Escape test relies on this.
        StandIn.SceneBuilders["04_Game"] = build;
        SceneManager.LoadScene("04_Game");
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        // Adds a component of type T to the object Host.Child gives for name under parent, so one
        // call both names and wires a UI part.
        return Host.Child(parent, name).AddComponent<T>();
    }

    // ---- the QuaviRex parts of 04_Game: the web client (pointed at the stand-in), the popups, the end screen ----

    class QuaviScene
    {
        /// <summary>
        /// Popups holds the instances made from the loading and error prefabs, which the Error and
        /// Loading getters search.
        /// </summary>
        public QuaviRex.PopupHandler Popups;
        public QuaviRex.UIController End;
        public Transform Root;

        // The newest error window's text and the loading overlay's message, or null.
        public string Error
        {
            // GetComponentsInChildren returns the windows in hierarchy order, so LastOrDefault is
            // the most recently added one. It gives null when no window is open.
            get { QuaviRex.ErrorWindow w = Popups.transform.GetComponentsInChildren<QuaviRex.ErrorWindow>().LastOrDefault(); return w == null ? null : w.errorText.text; }
        }

        public string Loading
        {
            // Reads the first loading panel under Popups. It gives null once the panel is gone or
            // inactive, because GetComponentInChildren skips inactive objects.
            get { QuaviRex.LoadingPanel p = Popups.transform.GetComponentInChildren<QuaviRex.LoadingPanel>(); return p == null ? null : p.message.text; }
        }

        /// <summary>
        /// Builds the parts shared by the quiz and the login scenes. It must run first, because
        /// later builders parent their objects under Root.
        /// </summary>
        public void Fill(Host host)
        {
            Root = new GameObject("Canvas").transform;
            // The web client is made at the scene root and pointed at the test server's URL, with
            // a trailing slash appended, and at its client id and secret.
            Host.Make<QuaviRex.WebAPI>("WebAPI", null, "live", new QuaviRex.Server(host.Server.Url + "/", host.Server.ClientId, host.Server.ClientSecret));
            GameObject loading = StandIn.NewPrefab("LoadingPanel");
            loading.AddComponent<QuaviRex.LoadingPanel>().message = Ui<Text>("Message", loading.transform);
            GameObject error = StandIn.NewPrefab("ErrorWindow");
            QuaviRex.ErrorWindow window = error.AddComponent<QuaviRex.ErrorWindow>();
            window.element = error.AddComponent<DoozyUI.UIElement>();
            window.errorText = Ui<Text>("Text", error.transform);
            // Both prefabs are handed to the popup handler. The getters above then find the
            // instances it creates under its own transform.
            Popups = Host.Make<QuaviRex.PopupHandler>("Popups", Root, "loadingPanelPrefab", loading, "errorWindowPrefab", error);

            Host.Make<GuestUserUIHandler>("GuestUser", Root);
            GameObject entry = StandIn.NewPrefab("ScoreEntry");
            // The score entry's name and score texts are its only Text children. The quiz test
            // reads them in that order and expects "quizzer" then "1".
            Host.Set(entry.AddComponent<QuaviRex.ScoreEntry>(), "playerName", Ui<Text>("Name", entry.transform));
            Host.Set(entry.GetComponent<QuaviRex.ScoreEntry>(), "scoreValue", Ui<Text>("Score", entry.transform));
            // The end screen starts inactive, so the quiz test can wait for it to become active
            // when the game ends.
            GameObject endUI = Host.Child(Root, "EndUI", false);
            GameObject hiFive = Host.Child(Root, "HiFiveButton"), comments = Host.Child(Root, "CommentsButton");
            hiFive.AddComponent<Button>(); hiFive.AddComponent<Image>(); comments.AddComponent<Button>(); comments.AddComponent<Image>();
            End = Host.Make<QuaviRex.UIController>("UIController", Root, "endUI", endUI.AddComponent<DoozyUI.UIElement>(),
                "score", Ui<Text>("Score", endUI.transform), "scoreEntryPrefab", entry, "scoreboardContainer", Host.Child(endUI.transform, "Scores").transform,
                "hiFive", Ui<Image>("HiFive", endUI.transform), "HighFiveButton", hiFive, "CommentsButton", comments);
        }
    }

    // ---- job 4: the balloon quiz ----

    class Quiz : QuaviScene
    {
        public QuaviRex.GameController Game;
        public QuaviRex.AnswerFeedback Feedback;
        public Collider2D Top, Bottom;
        /// <summary>
        /// Two distinct sprite instances, so Assert.Same can tell which feedback image was shown.
        /// </summary>
        public Sprite Right = new Sprite(), Wrong = new Sprite();
    }

    static Quiz BuildQuiz(Host host, string user, string password)
    {
        Quiz q = new Quiz();
        // The camera is tagged MainCamera so that Unity's Camera.main can find it.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        q.Fill(host);

        GameObject balloon = StandIn.NewPrefab("Balloon");
        QuaviRex.Balloon b = balloon.AddComponent<QuaviRex.Balloon>();
        b.animator = balloon.AddComponent<Animator>();
        b.image = Ui<Image>("Image", balloon.transform);
        b.content = Ui<Text>("Text", balloon.transform);
        // Each balloon gets one top and one bottom detector, both pointing back at the balloon.
        // Touch picks one by its top flag.
        foreach (bool top in new[] { true, false })
        {
            QuaviRex.CollisionDetector d = Ui<QuaviRex.CollisionDetector>(top ? "TopDetector" : "BottomDetector", balloon.transform);
            d.top = top;
            d.balloon = b;
        }
        // Feedback starts inactive, and the test waits for it to turn on after each answered
        // question.
        GameObject feedback = Host.Child(q.Root, "Feedback", false);
        q.Feedback = feedback.AddComponent<QuaviRex.AnswerFeedback>();
        q.Feedback.image = feedback.AddComponent<Image>();
        q.Feedback.animator = feedback.AddComponent<Animator>();
        q.Feedback.correctAnswerSprite = q.Right;
        q.Feedback.wrongAnswerSprite = q.Wrong;
        q.Game = Host.Make<QuaviRex.GameController>("Game", q.Root, "uIController", q.End, "balloonPrefab", balloon,
            "balloonsContainer", Host.Child(q.Root, "Balloons").transform, "answersContainer", Host.Child(q.Root, "Answers").transform, "answerFeedback", q.Feedback);
        // Both containers start six units below the root.
        q.Game.balloonsContainer.localPosition = q.Game.answersContainer.localPosition = new Vector3(0f, -6f, 0f);
        q.Top = Ui<Collider2D>("Top Boundary", q.Root);
        q.Bottom = Ui<Collider2D>("Bottom Boundary", q.Root);
        // Each boundary's tag is set to its own object name, and Touch passes these colliders to
        // the detectors.
        q.Top.tag = "Top Boundary";
        q.Bottom.tag = "Bottom Boundary";
        // GameInit signs in automatically with the given credentials and is handed the game object
        // to enable when it finishes. The test sees the game inactive on the first frame and
        // active later.
        Host.Make<GameInit>("GameInit", null, "autologin", true, "username", user, "password", password, "objectToEnableOnEnd", q.Game.gameObject,
            "uiController", q.End, "tutorialPanel", Host.Child(q.Root, "Tutorial", false).AddComponent<DoozyUI.UIElement>());
        return q;
    }

    // Unity's trigger: a balloon's top or bottom detector meets a boundary.
    static void Touch(QuaviRex.Balloon balloon, bool topDetector, Collider2D boundary)
    {
        // First throws if no detector has the requested flag. BuildQuiz gives every balloon one of
        // each.
        QuaviRex.CollisionDetector d = balloon.GetComponentsInChildren<QuaviRex.CollisionDetector>().First(x => x.top == topDetector);
        // Delivers the trigger message directly to the detector's object with the boundary as the
        // other collider.
        StandIn.Send(d.gameObject, "OnTriggerEnter2D", boundary);
    }

    [Fact]
    public void BalloonQuizCountsPoppedRightAnswersAndEscapesAsWrongThenPostsTheCount()
    {
        using (Host host = new Host())
        {
            host.Register("quizzer", "Pw1", 2);
            // Two questions: "A cat says" with meow right and woof wrong, and "A dog says" with
            // woof right and moo wrong.
            int game = MakeGame(host, host.Token("quizzer", "Pw1"), "A cat says", "meow", "woof", "A dog says", "woof", "moo");
            Arrive(host, "quizzer", "Pw1", game);
            Quiz q = null;
            Open(() => q = BuildQuiz(host, "quizzer", "Pw1"));
            StandIn.Frame();
            // One frame in, the game object is still off, and it turns on only after GameInit's
            // work completes.
            Assert.False(q.Game.gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => q.Game.gameObject.activeSelf));

            q.Game.StartGame();
            Transform balloons = q.Game.balloonsContainer, answers = q.Game.answersContainer;
            Assert.True(Host.RunUntil(() => balloons.childCount == 1));
            QuaviRex.Balloon first = balloons.GetComponentInChildren<QuaviRex.Balloon>();
            // The question order is not fixed, so the expected pair is chosen from the balloon's
            // text. pair[0] is always the right answer.
            string[] pair = first.content.text == "A cat says" ? new[] { "meow", "woof" } : new[] { "woof", "moo" };
            Assert.NotNull(first.image.sprite);
            // A click before any frame has passed does not pop the balloon.
            first.OnClick();
            Assert.False(first.popped);
            StandIn.Frame();

            // Risen into the upper half it pops, falls to the bottom and its answers rise, one balloon each.
            first.OnClick();
            // The popped balloon's top detector meeting the bottom boundary releases the answers.
            Touch(first, true, q.Bottom);
            QuaviRex.Balloon[] shown = answers.GetComponentsInChildren<QuaviRex.Balloon>();
            // Both lists are sorted because the answer balloons' order is not fixed.
            Assert.Equal(pair.OrderBy(x => x), shown.Select(b => b.content.text).OrderBy(x => x));
            StandIn.Frame();
            QuaviRex.Balloon right = shown.Single(b => b.isCorrect);
            Assert.Equal(pair[0], right.content.text);
            right.OnClick();
            // Clicking the right answer pops every answer balloon of that question, not just the
            // clicked one.
            Assert.All(shown, b => Assert.True(b.popped));
            Touch(right, true, q.Bottom);
            Assert.True(Host.RunUntil(() => q.Feedback.gameObject.activeSelf));
            Assert.Same(q.Right, q.Feedback.image.sprite);

            // The second question escapes at the top after its rise (1 / speed seconds), then its answers do: a wrong answer.
            Assert.True(Host.RunUntil(() => balloons.childCount == 1 && balloons.GetComponentInChildren<QuaviRex.Balloon>() != first));
            StandIn.RunFrames(40);
            // The bottom detector meeting the top boundary means the balloon has escaped
            // unanswered.
            Touch(balloons.GetComponentInChildren<QuaviRex.Balloon>(), false, q.Top);
            shown = answers.GetComponentsInChildren<QuaviRex.Balloon>();
            StandIn.RunFrames(40);
            // All the answers escape too, and this counts as a wrong answer.
            foreach (QuaviRex.Balloon b in shown)
                Touch(b, false, q.Top);
            Assert.True(Host.RunUntil(() => q.Feedback.gameObject.activeSelf));
            Assert.Same(q.Wrong, q.Feedback.image.sprite);

            Assert.True(Host.RunUntil(() => q.End.endUI.gameObject.activeSelf && q.End.scoreboardContainer.childCount == 1));
            // One right answer out of two questions gives a score of 1.
            Assert.Equal("1", q.End.score.text);
            // The quiz posts the score form-encoded as score=1, whereas the hangman test looks for
            // a JSON "score" field.
            Assert.Contains(host.Sent("/api/scores/" + game + "/"), r => r.StartsWith("POST") && r.Contains("score=1"));
            Assert.Equal(new[] { "quizzer", "1" }, q.End.scoreboardContainer.GetComponentsInChildren<Text>().Select(t => t.text));
        }
    }

    // ---- job 5: hangman ----

    class Hangman
    {
        public OldAdminPanels.GameController Game;
        public GameUI UI;
        public HangmanLogic Logic;
        public GameObject Spinner;
        public UILabel Clock;
        public HangKeyboardToggle ToNumbers, ToLetters;

        /// <summary>
        /// Presses each letter's key in turn. Single throws unless exactly one key matches, and
        /// only the uppercase keys A to Z exist, so lowercase letters or digits fail.
        /// </summary>
        public void Press(string letters)
        {
            foreach (char c in letters)
                Logic.LetterKeys.transform.GetComponentsInChildren<HangKeyboard>().Single(k => k.hKeys == c.ToString()).HKeyPressed();
        }
    }

    static Hangman BuildHangman()
    {
        Hangman h = new Hangman();
        GameObject spinner = new GameObject("Spinner");
        // The spinner's container starts inactive. StartHangman expects it to show while the game
        // loads and to hide afterwards.
        h.Spinner = Host.Child(spinner.transform, "Container", false);
        spinner.AddComponent<Midelio.SpinnerController>().Container = h.Spinner;
        Transform root = new GameObject("UI Root").transform;

        // Unity runs a component's startup only once its object is active. The timer is made
        // inactive and switched on only after both the label and the Timer are attached.
        GameObject timer = Host.Child(root, "Timer", false);
        h.Clock = timer.AddComponent<UILabel>();
        Timer clock = timer.AddComponent<Timer>();
        timer.SetActive(true);
        // Each mark gets a sprite and an alpha tween.
        GameObject[] marks = { Host.Child(root, "RightWord"), Host.Child(root, "WrongWord") };
        foreach (GameObject mark in marks)
            mark.AddComponent<UI2DSprite>().gameObject.AddComponent<TweenAlpha>();
        GameObject rating = StandIn.NewPrefab("RatePanel");
        RateController rate = rating.AddComponent<RateController>();
        rate.Review_Input = Ui<UIInput>("Input", rating.transform);
        rate.ReviewGrid = Ui<UIGrid>("Grid", rating.transform);
        rate.OtherComments = Host.Child(rating.transform, "OtherComments", false);
        GameObject review = StandIn.NewPrefab("UserReview");
        review.AddComponent<UserReview>().ProfileImage = review.AddComponent<UITexture>();
        rate.UserReview_Prefab = review;
        // Six hangman pieces start hidden, one for each wrong letter allowed. Five name and five
        // score labels form the leaderboard rows, read in order from index 0.
        h.UI = Host.Make<GameUI>("GameUI", root, "Bf_Timer", clock, "Result_Label", Ui<UILabel>("Result", root), "ResultTween", Ui<TweenAlpha>("ResultTween", root),
            "Source", Ui<AudioSource>("Audio", root), "InstructionImage", Ui<UI2DSprite>("Instruction", root), "QuestionImage", Ui<UI2DSprite>("QuestionImage", root),
            "HangmanPieces", Enumerable.Range(0, 6).Select(i => Host.Child(root, "Piece" + i, false)).ToArray(), "ButtonNextQuestion", Host.Child(root, "Next", false),
            "RightWord", marks[0], "WrongWord", marks[1], "HighscoreSpinner", Host.Child(root, "HighscoreSpinner"),
            "Usernames", Enumerable.Range(0, 5).Select(i => Ui<UILabel>("Name" + i, root)).ToArray(), "Highscores", Enumerable.Range(0, 5).Select(i => Ui<UILabel>("Score" + i, root)).ToArray(),
            "High5Toggle", Ui<UIToggle>("High5", root), "Rating_Panel", rating);

        GameObject letters = Host.Child(root, "Letters");
        // The 26 keys are built the same way as the timer: inactive until the label and
        // HangKeyboard are attached, then switched on.
        for (char c = 'A'; c <= 'Z'; c++)
        {
            GameObject key = Host.Child(letters.transform, c.ToString(), false);
            key.AddComponent<UIButton>();
            key.AddComponent<UI2DSprite>();
            Ui<UILabel>("Label", key.transform);
            key.AddComponent<HangKeyboard>().hKeys = c.ToString();
            key.SetActive(true);
        }
        GameObject numbers = Host.Child(root, "Numbers", false);
        // ToNumbers lives on the letter pad and ToLetters on the number pad, which starts hidden.
        // The first test presses each and checks that exactly one pad is active.
        h.ToNumbers = Host.Make<HangKeyboardToggle>("ToNumbers", letters.transform, "HangLetters", letters, "HangNumbers", numbers);
        h.ToLetters = Host.Make<HangKeyboardToggle>("ToLetters", numbers.transform, "HangLetters", letters, "HangNumbers", numbers, "Toogle2Numbers", false);
        h.Logic = Host.Make<HangmanLogic>("Hangman", root, "LetterKeys", letters, "NumberKeys", numbers, "RightAnswerIs", Host.Child(root, "RightAnswerIs"));
        h.Game = Host.Make<OldAdminPanels.GameController>("GameController", root, "HomePanel", Host.Child(root, "Home"), "Game_Interface", h.UI,
            "Leaderboard", Host.Child(root, "Leaderboard", false), "GamePanel", Host.Child(root, "GamePanel", false), "LevelInstructionsPanel", Host.Child(root, "Instructions"));
        return h;
    }

    // A teacher with a two-word game assigned to themself, signed in through 01_Start, in the hangman scene; with
    // silentFirst the first word is made without a recording.
    static Hangman StartHangman(Host host, out int game, bool silentFirst = false)
    {
        host.Register("hanger", "Pw2", 2);
        string token = host.Token("hanger", "Pw2");
        // With silentFirst, only "Barks" is made with a recording by MakeGame. Otherwise the
        // triples give "Meows" at order 1 and "Barks" at order 2.
        game = silentFirst ? MakeGame(host, token, "Barks", "dog", "cat") : MakeGame(host, token, "Meows", "cat", "dog", "Barks", "dog", "cat");
        if (silentFirst)
            host.Call("POST", "/api/create_question/" + game + "/", token, null, new JObject { ["title"] = "Meows", ["order"] = 0,
                ["correct_answers"] = new JArray(new JObject { ["text"] = "cat" }) }.ToString());
        // The game is assigned to the teacher's own id from users_info, so the round can complete
        // that assignment when it ends.
        host.Call("POST", "/api/assignment/", token, null, new JObject { ["resource_id"] = game, ["user_ids"] = host.Call("GET", "/api/users_info/", token)["id"].ToString(),
            ["message"] = "Play it", ["date"] = "2030-01-01" }.ToString());
        Arrive(host, "hanger", "Pw2", game);
        Hangman h = null;
        Open(() => h = BuildHangman());
        StandIn.Frame();
        // Right after the load, the spinner shows while the game data is fetched. The helper
        // returns only once it hides.
        Assert.True(h.Spinner.activeSelf);
        Assert.True(Host.RunUntil(() => !h.Spinner.activeSelf));
        return h;
    }

    [Fact]
    public void HangmanScoresSolvedWordsLosesAfterSixWrongLettersThenPostsScoreAndCompletesAssignment()
    {
        using (Host host = new Host())
        {
            int game;
            Hangman h = StartHangman(host, out game);
            // Every level's sound must be loaded before the round starts.
            Assert.True(Host.RunUntil(() => h.UI.LevelSounds.All(c => c != null)));

            h.Game.StartGame();
            Assert.Equal("Meows", h.Logic.HangQuestion);
            // One underscore per letter of the answer: CAT gives three.
            Assert.Equal("___", h.Logic.AnswerToShow);
            Assert.Equal("05:00", h.Clock.text);
            h.ToNumbers.HKeyPressed();
            Assert.True(h.Logic.NumberKeys.activeSelf && !h.Logic.LetterKeys.activeSelf);
            h.ToLetters.HKeyPressed();
            Assert.True(h.Logic.LetterKeys.activeSelf && !h.Logic.NumberKeys.activeSelf);
            // Z misses while T and C hit, giving "C_T". The one wrong letter shows the first
            // piece, as checked below.
            h.Press("TZC");
            Assert.Equal("C_T", h.Logic.AnswerToShow);
            h.Press("A");
            Assert.Equal("CAT", h.Logic.AnswerToShow);
            // Solving the word raises the score to 1 and shows the next-question button.
            Assert.Equal(1, h.UI.Score);
            Assert.True(h.UI.ButtonNextQuestion.activeSelf);
            Assert.True(h.UI.HangmanPieces[0].activeSelf);

            StandIn.RunFrames(2);
            h.Logic.BtnNextQuestion();
            StandIn.RunFrames(22);
            // The second question's sound is now loaded into the audio source.
            Assert.Same(h.UI.LevelSounds[1], h.UI.Source.clip);
            Assert.Equal("Barks", h.Logic.HangQuestion);
            Assert.Equal("___", h.Logic.AnswerToShow);
            // A new question hides all the pieces again.
            Assert.All(h.UI.HangmanPieces, p => Assert.False(p.activeSelf));
            // Six misses, X, Z, Q, J, K and V, show all six pieces and lose the word. The answer
            // is then revealed and RightAnswerIs is shown.
            h.Press("XZQJK");
            h.Press("V");
            Assert.All(h.UI.HangmanPieces, p => Assert.True(p.activeSelf));
            Assert.True(h.Logic.RightAnswerIs.activeSelf);
            Assert.Equal("DOG", h.Logic.AnswerToShow);
            // After the loss the score reads 0, although it was 1 before. The same 0 is what is
            // posted below.
            Assert.Equal(0, h.UI.Score);

            // Three seconds on, the next question: there is none, so the game ends.
            Assert.True(Host.RunUntil(() => h.Game.Leaderboard.activeSelf && h.UI.Usernames[0].text != ""));
            Assert.Equal("1. hanger", h.UI.Usernames[0].text);
            Assert.Equal("0", h.UI.Highscores[0].text);
            Assert.Contains(host.Sent("/api/scores/" + game + "/"), r => r.StartsWith("POST") && r.Contains("\"score\":0"));
            // The assignment is completed exactly once, and the server then lists none for the
            // teacher.
            Assert.Single(host.Sent("/api/complete_assignment/"));
            Assert.Empty(host.Call("GET", "/api/assignment/", host.Token("hanger", "Pw2"))["Assignments"]);
        }
    }

    [Fact]
    public void HangmanQuestionTimerEndsTheGameWhenItRunsOut()
    {
        using (Host host = new Host())
        {
            int game;
            Hangman h = StartHangman(host, out game, true);
            // Only LevelSounds[1] is waited for, because the first word has no recording.
            Assert.True(Host.RunUntil(() => h.UI.LevelSounds[1] != null));
            h.Game.StartGame();
            StandIn.Frame();
            // Solving the first word moves on to the second, and its sound plays.
            h.Press("CAT");
            h.Logic.BtnNextQuestion();
            StandIn.Frame();
            Assert.True(h.UI.Source.isPlaying);
            h.Press("D");

            // The clock goes from 05:00 to 00:05 over these frames, about 295 s, and the game has
            // not ended yet.
            StandIn.RunFrames(5899);
            Assert.Equal("00:05", h.Clock.text);
            Assert.False(h.Game.Leaderboard.activeSelf);
            // The limit of 200 gives room for the last five seconds to run out. The game then ends
            // with the clock at 00:00.
            Assert.True(Host.RunUntil(() => h.Game.Leaderboard.activeSelf, 200));
            Assert.Equal("00:00", h.Clock.text);
            Assert.True(Host.RunUntil(() => h.UI.Usernames[0].text == "1. hanger"));
            // Running out of time posts the score exactly once.
            Assert.Single(host.Sent("/api/scores/" + game + "/"), r => r.StartsWith("POST"));
        }
    }

    // Opened without a card's click there is no game id: the round plays the placeholder questions without the server.
    [Fact]
    public void HangmanWithoutAGameIdPlaysPlaceholderQuestions()
    {
        using (Host host = new Host())
        {
            host.Register("hanger", "Pw2", 2);
            // -1 becomes 4294967295 in Arrive's cast, so the spinner never shows and no game data
            // is fetched.
            Arrive(host, "hanger", "Pw2", -1);
            Hangman h = null;
            Open(() => h = BuildHangman());
            StandIn.Frame();
            Assert.False(h.Spinner.activeSelf);
            h.Game.StartGame();
            Assert.Equal("Placeholder question3", h.Logic.HangQuestion);
            // Eleven underscores, one per letter of the placeholder answer.
            Assert.Equal("___________", h.Logic.AnswerToShow);
        }
    }

    [Fact]
    public void HangmanHighFiveCountsAndARatingReloadsTheGame()
    {
        using (Host host = new Host())
        {
            int game;
            Hangman h = StartHangman(host, out game);
            Assert.Equal("0", h.UI.LikesAmount);

            // The toggle is set before High5 is called. The count then rises from 0 to 1 after
            // exactly one hifive request.
            h.UI.High5Toggle.value = true;
            h.UI.High5();
            Assert.True(Host.RunUntil(() => h.UI.LikesAmount == "1"));
            Assert.Single(host.Sent("/api/hifive/" + game + "/"));

            // The rating panel's reflection reloads the game: the count of ratings, and the high five kept.
            h.UI.Rating();
            // The rating panel is created under UI Root, so it is found from there by name.
            RateController rate = GameObject.Find("UI Root").transform.GetComponentInChildren<RateController>();
            rate.Review_Input.value = "Fun words";
            rate.SubmitReflection();
            // The reload shows the rating count in parentheses and lists the one review.
            Assert.True(Host.RunUntil(() => h.UI.RatingsAmount == "(1)" && rate.ReviewGrid.transform.childCount == 1));
            Assert.Equal("Fun words", rate.ReviewGrid.transform.GetComponentInChildren<UserReview>().Review);
            // The reload keeps both the like count and the toggle's state.
            Assert.Equal("1", h.UI.LikesAmount);
            Assert.True(h.UI.High5Toggle.value);
        }
    }

    // ---- job 6: the game's own login screen ----

    class Login : QuaviScene
    {
        public QuaviRex.LoginController Controller;
        public GameObject Background;
    }

    // The login scene, built into the same holder at each load of 04_Game.
    static void BuildLogin(Host host, Login l)
    {
        // Fill runs on every load, replacing this holder's Root, Popups, Background and
        // Controller. This is why the Escape test sees a new controller after the reload.
        l.Fill(host);
        l.Background = Host.Child(l.Root, "Background");
        GameObject forgot = StandIn.NewPrefab("ForgotPanel");
        QuaviRex.ForgotInfo info = forgot.AddComponent<QuaviRex.ForgotInfo>();
        info.element = forgot.AddComponent<DoozyUI.UIElement>();
        // The four label fields are set by name, each to a Text child of the same name.
        foreach (string label in new[] { "title", "firstLabel", "secondLabel", "buttonLabel" })
            Host.Set(info, label, Ui<Text>(label, forgot.transform));
        GameObject panel = Host.Child(l.Root, "LoginPanel");
        l.Controller = Host.Make<QuaviRex.LoginController>("Login", l.Root, "element", panel.AddComponent<DoozyUI.UIElement>(),
            "username", Ui<InputField>("Username", panel.transform), "password", Ui<InputField>("Password", panel.transform),
            "forgotPanelPrefab", forgot, "background", l.Background);
    }

    // A game of "player"; with signedIn the player signed in at 01_Start, else the start found no stored login.
    static Login OpenLogin(Host host, bool signedIn)
    {
        host.Register("player", "Pw3", 2);
        // The game is made by "player" itself. When signedIn is false, no credentials are stored
        // before 01_Start.
        Arrive(host, signedIn ? "player" : null, "Pw3", MakeGame(host, host.Token("player", "Pw3"), "Moos", "cow", "cat"));
        Login l = new Login();
        Open(() => BuildLogin(host, l));
        StandIn.Frame();
        return l;
    }

    [Fact]
    public void GameLoginScreenSignsInWithTypedCredentialsAndLoadsTheGameMedia()
    {
        using (Host host = new Host())
        {
            Login l = OpenLogin(host, false);
            // Two frames pass before the fields are filled.
            StandIn.RunFrames(2);
            l.Controller.username.text = "player";
            l.Controller.password.text = "Pw3";
            // Return submits the typed credentials, as the Login button would.
            StandIn.PressKey(KeyCode.Return);
            StandIn.Frame();
            Assert.Equal("Connecting to server...", l.Loading);
            // Waits until the game data has arrived and the loading overlay is gone.
            Assert.True(Host.RunUntil(() => QuaviRex.WebAPI.Instance.resourceInfo != null && l.Loading == null));

            // A successful sign-in hides the login panel and the background, and stores the
            // username in PlayerPrefs.
            Assert.False(l.Controller.element.gameObject.activeSelf);
            Assert.False(l.Background.activeSelf);
            Assert.Equal("player", PlayerPrefs.GetString("Username"));
            QuaviRex.Questions question = QuaviRex.WebAPI.Instance.resourceInfo.questions.Single();
            Assert.Equal("Moos", question.title);
            // The picture and recording sent by MakeGame are fetched back from the question's
            // URLs.
            Assert.NotNull(QuaviRex.WebUtils.GetSpriteFromURL(question.question_image));
            Assert.True(QuaviRex.WebUtils.GetSoundClipFromURL(question.question_sound).length > 0);
            Assert.Null(l.Error);
        }
    }

    [Fact]
    public void GameLoginScreenSignsInByItselfWithTheStoredRefreshToken()
    {
        using (Host host = new Host())
        {
            Login l = OpenLogin(host, true);
            Assert.True(Host.RunUntil(() => QuaviRex.WebAPI.Instance.resourceInfo != null && l.Loading == null));

            Assert.False(l.Controller.element.gameObject.activeSelf);
            Assert.Equal("Moos", QuaviRex.WebAPI.Instance.resourceInfo.questions.Single().title);
            // With credentials stored at 01_Start, the screen signs in by itself using a
            // refresh_token grant instead of typed credentials.
            Assert.Contains(host.Sent("/o/token/"), r => r.Contains("grant_type=refresh_token"));
            Assert.Null(l.Error);
        }
    }

    [Fact]
    public void GameLoginScreenErrorsShowAFatalWindowThatLeavesTheScene()
    {
        using (Host host = new Host())
        {
            Login l = OpenLogin(host, false);
            // This is the number of token requests so far. The empty-field cases must not add to
            // it.
            int logins = host.Sent("/o/token/").Count;

            // An empty field shows its error and sends nothing.
            l.Controller.Login();
            StandIn.Frame();
            Assert.Equal("Error: Username field is empty.", l.Error);
            l.Controller.username.text = "player";
            l.Controller.Login();
            StandIn.RunFrames(2);
            Assert.Equal("Error: Password field is empty.", l.Error);
            Assert.Equal(logins, host.Sent("/o/token/").Count);

            // A wrong password: its error, and no refresh token kept for the next start.
            l.Controller.password.text = "wrong";
            l.Controller.Login();
            // The wrong password makes exactly one token request, and the error is checked once
            // the overlay is gone.
            Assert.True(Host.RunUntil(() => l.Loading == null && host.Sent("/o/token/").Count == logins + 1));
            StandIn.Frame();
            Assert.Equal("Login error: Invalid username and / or password.", l.Error);
            // A failed sign-in leaves no refresh token in ObscuredPrefs for the next start.
            Assert.False(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("REFRESH_TOKEN"));

            QuaviRex.ErrorWindow window = l.Popups.transform.GetComponentsInChildren<QuaviRex.ErrorWindow>().Last();
            // The button only hides the window. CloseError is what leaves for 03_Gamelist.
            window.Button_OnClick();
            Assert.False(window.gameObject.activeSelf);
            window.CloseError();
            StandIn.Frame();
            Assert.Equal("03_Gamelist", Host.Scene);
        }
    }

    [Fact]
    public void GameLoginScreenForgotDialogsLoadingCountAndSceneControls()
    {
        using (Host host = new Host())
        {
            Login l = OpenLogin(host, false);
            GameObject panel = l.Controller.element.gameObject;

            // Opening a forgot dialog hides the login panel, and both the confirm and cancel
            // buttons bring it back.
            l.Controller.ForgotUsername_OnClick();
            StandIn.Frame();
            QuaviRex.ForgotInfo forgot = l.Controller.transform.GetComponentInChildren<QuaviRex.ForgotInfo>();
            Assert.Equal(new[] { "Forgot Username", "Email", "Send Username" }, new[] { forgot.title.text, forgot.firstLabel.text, forgot.buttonLabel.text });
            Assert.False(panel.activeSelf);
            forgot.Button_OnClick();
            Assert.False(forgot.gameObject.activeSelf);
            Assert.True(panel.activeSelf);
            l.Controller.ForgotPassword_OnClick();
            StandIn.Frame();
            // GetComponentsInChildren skips inactive objects, so Single requires exactly one
            // active dialog: the new one.
            forgot = l.Controller.transform.GetComponentsInChildren<QuaviRex.ForgotInfo>().Single();
            Assert.Equal(new[] { "Forgot Password", "Username", "Generate Password" }, new[] { forgot.title.text, forgot.firstLabel.text, forgot.buttonLabel.text });
            forgot.Cancel_OnClick();
            Assert.True(panel.activeSelf);

            // One overlay for overlapping loads, gone when the last ends; an extra stop does not unbalance later loads.
            l.Popups.StartLoading("one");
            l.Popups.StartLoading("two");
            l.Popups.StopLoading();
            StandIn.Frame();
            Assert.Equal("two", l.Loading);
            l.Popups.StopLoading();
            // The count reaches 0, and the extra stop keeps it at 0 rather than going below.
            // "three" therefore still goes 1 then 0 and leaves no overlay.
            l.Popups.StopLoading();
            StandIn.Frame();
            Assert.Null(l.Loading);
            l.Popups.StartLoading("three");
            l.Popups.StopLoading();
            StandIn.Frame();
            Assert.Null(l.Loading);

            // Escape reloads the scene; the scene controller goes back to the game list.
            QuaviRex.LoginController first = l.Controller;
            // Escape reloads 04_Game, and Open's builder reruns into the same holder, so
            // l.Controller is a new instance.
            StandIn.PressKey(KeyCode.Escape);
            StandIn.Frame();
            Assert.NotSame(first, l.Controller);
            Assert.Equal("04_Game", Host.Scene);
            // The scene change happens within the call, with no frame needed before the check.
            Host.Make<QuaviRex.SceneController>("SceneController", l.Root).GetBackToGameList();
            Assert.Equal("03_Gamelist", Host.Scene);
        }
    }
}
