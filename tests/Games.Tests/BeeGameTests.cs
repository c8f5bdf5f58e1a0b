// 04_Game, the bee spelling game: QuaviRex.GameInit starts it, GameController,
// MainBee, FollowerBee, Wasp and PauseMenuController play it, QuaviRex.UIController and GuestUserUIHandler end it.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuaviRex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests of the bee game that drive 04_Game from the outside: each test builds a server, opens the
/// game through the start scene and then checks only what the scene, the API log and the server's
/// stored data show.
/// </summary>
public class BeeGameTests
{
    // What 04_Game holds for the bee game, as the scene would, with the parts a test reads.
    class BeeScene
    {
        public GameController Game;
        public MainBee Bee;
        public PauseMenuController Pause;
        public PopupHandler Popups;
        public UIController End;
        /// <summary>
        /// The pause button, end panel and both end-screen buttons are kept so tests can check
        /// whether they are active or enabled without searching the hierarchy.
        /// </summary>
        public GameObject PauseButton, EndPanel, HiFiveButton, CommentsButton;
        public Transform Scoreboard, WorldSlots;
        public GameObject[] Lives;
        public Sprite HiFiveUp, HiFiveDown;

        /// <summary>
        /// Counts the life icons that are still active; Build makes three of them, so a full set
        /// reads 3 and running out of lives reads 0.
        /// </summary>
        public int LivesShown { get { return Lives.Count(l => l.activeSelf); } }
        /// <summary>
        /// Returns null while no ErrorWindow has been added under the popup handler, so a RunUntil
        /// on Error != null waits for the first error to appear and then reads its message.
        /// </summary>
        public string Error { get { ErrorWindow w = Popups.GetComponentInChildren<ErrorWindow>(); return w == null ? null : w.errorText.text; } }
        /// <summary>
        /// Reads each scoreboard row as "name score" from its first and second child Text, in row
        /// order, so a test can check both the entries and how they are sorted.
        /// </summary>
        public string[] Scores { get { return Scoreboard.Cast<Transform>().Select(e => Label(e, 0) + " " + Label(e, 1)).ToArray(); } }
    }

    /// <summary>
    /// Reads the Text on the child at the given index; it assumes that child exists and carries a
    /// Text component.
    /// </summary>
    static string Label(Transform t, int child)
    {
        return t.GetChild(child).GetComponent<Text>().text;
    }

    /// <summary>
    /// Makes a named child of the given parent, active or inactive as asked, and adds the requested
    /// component to it; a null parent leaves the object at the scene root.
    /// </summary>
    static T Part<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Host.Child(parent, name, active).AddComponent<T>();
    }

    /// <summary>
    /// Builds the scene graph that the 04_Game loader produces. GameInit is added to an object that
    /// stays inactive until every field is set, so it starts only once the game root, end UI and
    /// tutorial panel are already in place.
    /// </summary>
    static BeeScene Build(Host host, bool autologin, string user, string password, System.Action<Wasp> waspFields)
    {
        BeeScene s = new BeeScene();
        GameObject initObject = new GameObject("GameInit");
        initObject.SetActive(false);
        // Tagged MainCamera so that Unity's Camera.main finds it.
        Camera camera = Host.Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        Host.Make<Canvas>("Canvas");
        // The WebAPI object points at the test server, with a trailing slash added to its URL, and
        // uses that server's client id and secret.
        Host.Make<QuaviRex.WebAPI>("WebAPI", null, "live", new Server(host.Server.Url + "/", host.Server.ClientId, host.Server.ClientSecret));
        Host.Make<GuestUserUIHandler>("GuestUserUIHandler");

        // The loading panel and error window are prefabs that PopupHandler creates on demand, so
        // Error and the loading-panel check look for their instances under Popups.
        GameObject loading = StandIn.NewPrefab("LoadingPanel");
        Host.Set(loading.AddComponent<LoadingPanel>(), "message", Part<Text>(loading.transform, "Message"));
        GameObject error = StandIn.NewPrefab("ErrorWindow");
        ErrorWindow window = error.AddComponent<ErrorWindow>();
        window.element = error.AddComponent<DoozyUI.UIElement>();
        window.errorText = Part<Text>(error.transform, "Text");
        s.Popups = Host.Make<PopupHandler>("Popups", null, "loadingPanelPrefab", loading, "errorWindowPrefab", error);

        // Each scoreboard row is made from this prefab, with Name as child 0 and Score as child 1;
        // Label and Scores rely on that order.
        GameObject entry = StandIn.NewPrefab("ScoreEntry");
        Host.Set(entry.AddComponent<ScoreEntry>(), "playerName", Part<Text>(entry.transform, "Name"));
        Host.Set(entry.GetComponent<ScoreEntry>(), "scoreValue", Part<Text>(entry.transform, "Score"));
        GameObject endUi = new GameObject("EndUI");
        // The end panel starts inactive; tests wait for it to become active as the sign that the
        // game has ended.
        s.EndPanel = Host.Child(endUi.transform, "EndPanel", false);
        s.Scoreboard = Host.Child(s.EndPanel.transform, "Scoreboard").transform;
        s.HiFiveButton = Host.Child(s.EndPanel.transform, "HiFive");
        s.CommentsButton = Host.Child(s.EndPanel.transform, "Comments");
        // Both end-screen buttons get a Button and an Image, so a guest test can check
        // Button.enabled and UIController can swap the high-five Image's sprite.
        foreach (GameObject button in new[] { s.HiFiveButton, s.CommentsButton })
        {
            button.AddComponent<Button>();
            button.AddComponent<Image>();
        }
        // The two high-five sprites are separate objects so a test can tell which one is showing
        // by reference.
        s.HiFiveUp = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0, 0));
        s.HiFiveDown = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0, 0));
        s.End = Host.Make<UIController>("UIController", endUi.transform, "endUI", s.EndPanel.AddComponent<DoozyUI.UIElement>(),
            "score", Part<Text>(s.EndPanel.transform, "Score"), "scoreEntryPrefab", entry, "scoreboardContainer", s.Scoreboard,
            "hiFive", s.HiFiveButton.GetComponent<Image>(), "hiFiveUp", s.HiFiveUp, "hiFiveDown", s.HiFiveDown,
            "reflectionContent", Part<InputField>(s.EndPanel.transform, "Reflection"),
            "reflectionPanel", Part<DoozyUI.UIElement>(endUi.transform, "ReflectionPanel", false),
            "HighFiveButton", s.HiFiveButton, "CommentsButton", s.CommentsButton);

        GameObject pause = new GameObject("PauseMenu");
        // The pause menu starts inactive; tests treat it becoming active as the sign that a word
        // is ready, and its image holds the word's picture.
        pause.SetActive(false);
        s.Pause = pause.AddComponent<PauseMenuController>();
        // The picture sits inside a Frame object, which the missing-media test expects to become
        // inactive when the picture cannot be loaded.
        s.Pause.image = Part<Image>(Host.Child(pause.transform, "Frame").transform, "Picture");
        Part<DoozyUI.UIElement>(pause.transform, "Panel");
        s.PauseButton = new GameObject("PauseButton");
        // The tutorial panel has no parent and starts hidden; it is handed only to GameInit.
        DoozyUI.UIElement tutorial = Part<DoozyUI.UIElement>(null, "Tutorial", false);

        GameObject follower = StandIn.NewPrefab("FollowerBee");
        follower.AddComponent<CircleCollider2D>();
        FollowerBee followerBee = follower.AddComponent<FollowerBee>();
        followerBee.child = Host.Child(follower.transform, "Body");
        followerBee.letterSpriteRenderer = Part<SpriteRenderer>(follower.transform, "Letter");
        GameObject wasp = StandIn.NewPrefab("Wasp");
        wasp.tag = "Enemy";
        wasp.AddComponent<CircleCollider2D>();
        Wasp waspPart = wasp.AddComponent<Wasp>();
        // The optional callback lets a test set the wasp prefab's speeds before any wasp is
        // spawned from it.
        if (waspFields != null)
            waspFields(waspPart);

        GameObject root = new GameObject("Game");
        // The root stays inactive while its components are added, so GameController does not start
        // before its prefabs, slots and UI references are assigned.
        root.SetActive(false);
        Host.Child(root.transform, "Playing");
        Host.Child(root.transform, "Complete", false);
        s.WorldSlots = Host.Child(root.transform, "WorldSlots").transform;
        // Eight world slots are made; the out-of-lives test expects the first three to carry the
        // letters of a three-letter word.
        for (int i = 0; i < 8; i++)
            Host.Child(s.WorldSlots, "Slot" + i);
        // Three life icons, which are also given to GameController as its lives list.
        s.Lives = Enumerable.Range(0, 3).Select(i => Host.Child(root.transform, "Life" + i)).ToArray();
        GameObject bee = Host.Child(root.transform, "MainBee");
        bee.tag = "Player";
        // Turns the main bee's forward axis to face +x, with up kept as +y.
        bee.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
        bee.AddComponent<CircleCollider2D>();
        bee.AddComponent<CollisionChecker>();
        s.Bee = bee.AddComponent<MainBee>();
        s.Bee.player = bee.transform;
        AudioSource audio = root.AddComponent<AudioSource>();
        s.Game = root.AddComponent<GameController>();
        Host.Set(s.Game, "followerBeePrefab", follower);
        Host.Set(s.Game, "particlesPrefab", StandIn.NewPrefab("Particles"));
        Host.Set(s.Game, "waspPrefab", wasp);
        s.Game.audioSource = audio;
        s.Game.correctSFX = Microphone.Start(null, false, 0, 8000);
        s.Game.incorrectSFX = Microphone.Start(null, false, 0, 8000);
        s.Game.wordsImage = new List<Sprite> { Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0, 0)) };
        s.Game.slots = Host.Child(root.transform, "Slots").transform;
        s.Game.worldSlots = s.WorldSlots;
        s.Game.livesSprites = s.Lives.ToList();
        s.Game.uiController = s.End;
        s.Game.pauseButton = s.PauseButton;
        s.Game.pauseController = s.Pause;
        root.SetActive(true);

        // GameInit receives the game root to show when loading ends, along with the end UI and
        // tutorial panel; activating initObject on the next step is what starts it.
        GameInit init = initObject.AddComponent<GameInit>();
        init.autologin = autologin;
        // The username is passed only for autologin; otherwise it stays empty and GameInit must
        // rely on what the start scene stored.
        init.username = autologin ? user : "";
        init.password = password;
        init.objectToEnableOnEnd = root;
        init.uiController = s.End;
        init.tutorialPanel = tutorial;
        initObject.SetActive(true);
        return s;
    }

    // A user starts the app with stored credentials (01_Start, the game list), a game card's click stores the game
    // id, and 04_Game opens; with autologinPassword GameInit signs in with its own serialized credentials.
    static BeeScene OpenGame(Host host, int gameId, string user, string password = "Secret1", string autologinPassword = null,
        System.Action<Wasp> waspFields = null)
    {
        Globals.SetUserCredentials(user, password);
        SplashController splash = host.BuildStart();
        StandIn.Frame();
        splash.Play();
        // Waits until the start flow has reached the game list before any game is chosen.
        Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
        BeeScene scene = null;
        // The builder runs only when 04_Game loads, and the closure captures the scene it builds
        // so this method can return it after the frame that loads the scene.
        StandIn.SceneBuilders["04_Game"] = () => scene = Build(host, autologinPassword != null, user, autologinPassword, waspFields);
        Globals.SetGameID((uint)gameId);
        SceneManager.LoadScene("04_Game");
        StandIn.Frame();
        return scene;
    }

    // The game (with a 64-wide icon) and its words, made through the API as the authoring screens send them; word i
    // has an image i*10+10 wide and a recording of i+1 seconds.
    static int CreateGame(Host host, string token, params string[] words)
    {
        JToken made = host.Call("POST", "/api/create_resource/", token, null, new JObject { { "title", "Spelling" },
            { "description", "Spell the word" }, { "type_id", 5 }, { "game_id", 15 }, { "language_id", "1" },
            { "base64_icon", Base64Encoder.EncodeTexture(new Texture2D(64, 64)) } }.ToString());
        int id = (int)made["resource_id"];
        for (int i = 0; i < words.Length; i++)
        {
            // Each question has the word as its single correct answer and its order is i + 1, so
            // the game is expected to present the words in the order they are given here.
            host.Call("POST", "/api/create_question/" + id + "/", token, null, new JObject {
                { "title", words[i] }, { "description", words[i] }, { "question_type", "data" }, { "answer_type", "single" },
                { "difficulty_level", "easy" }, { "order", i + 1 }, { "correct_answers", new JArray(new JObject { { "text", words[i] } }) },
                { "incorrect_answers", new JArray() }, { "base64_icon", Base64Encoder.EncodeTexture(new Texture2D(i * 10 + 10, 8)) },
                { "base64_audio", Base64Encoder.EncodeAudioClip(Microphone.Start(null, false, i + 1, 8000)) } }.ToString());
        }
        return id;
    }

    static int Setup(Host host, string user, params string[] words)
    {
        // Every player that Setup creates uses the password Secret1, which is also OpenGame's
        // default.
        host.Register(user, "Secret1", 2);
        return CreateGame(host, host.Token(user, "Secret1"), words);
    }

    /// <summary>
    /// Finds followers that are not yet collected and whose letter sprite is visible, choosing
    /// either those that carry the letter (right is true) or those that do not; collected bees are
    /// skipped, so a repeated letter gives a fresh bee each time.
    /// </summary>
    static FollowerBee[] Bees(string letter, bool right)
    {
        return Object.FindObjectsOfType<FollowerBee>().Where(b => !b.collected && b.letterSpriteRenderer.gameObject.activeSelf
            && (b.letter == letter) == right).ToArray();
    }

    // The main bee meets a follower: Unity raises the trigger on the main bee's CollisionChecker.
    static void Meet(BeeScene s, FollowerBee bee)
    {
        StandIn.Send(s.Bee.gameObject, "OnTriggerEnter2D", bee.GetComponent<Collider2D>());
        StandIn.Frame();
    }

    /// <summary>
    /// Spells the word by meeting one matching follower per character, in order; for "zoo" that is
    /// a z bee and then two different o bees, because each collected bee drops out of Bees.
    /// </summary>
    static void SpellCurrentWord(BeeScene s)
    {
        string word = s.Game.currentWord;
        for (int i = 0; i < word.Length; i++)
            Meet(s, Bees(word[i].ToString(), true).First());
    }

    /// <summary>
    /// After the last letter, 45 frames pass before the next word is in place, and the pause menu
    /// it brings up has to be resumed before play continues.
    /// </summary>
    static void NextWord(BeeScene s)
    {
        SpellCurrentWord(s);
        StandIn.RunFrames(45);
        s.Pause.OnResume();
    }

    /// <summary>
    /// Measures in game time how long the clip keeps playing; the bound of 100 passed to RunUntil
    /// keeps a clip that never stops from hanging the test.
    /// </summary>
    static float Playing(AudioSource audio)
    {
        float start = Time.time;
        Host.RunUntil(() => !audio.isPlaying, 100);
        return Time.time - start;
    }

    // Job 1: with autologin GameInit signs in, reads the game, loads every picture and recording and shows the game.
    [Fact]
    public void AutologinReadsTheGameLoadsItsMediaAndShowsTheGame()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "player1", "cat", "dog");
            // With the token lifetime cut to 20 seconds, the 330 frames run at the end of this
            // test are expected to include a refresh_token grant.
            host.Server.TokenLifetimeSeconds = 20;
            BeeScene s = OpenGame(host, game, "player1", "Secret1", "Secret1");
            Assert.False(s.Game.gameObject.activeSelf);
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter log = new System.IO.StringWriter();
            // Console output is captured only while the game loads and is restored before the
            // result is asserted, so the captured text covers the whole sign-in.
            System.Console.SetOut(log);
            bool shown = Host.RunUntil(() => s.Game.gameObject.activeSelf);
            System.Console.SetOut(console);
            Assert.True(shown);
            // The tokens of the sign-in stay out of the log, and are refreshed before they expire.
            Assert.DoesNotContain(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("JWT"), log.ToString());
            Assert.DoesNotContain(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("REFRESH_TOKEN"), log.ToString());

            Assert.Contains(host.Sent("/o/token/"), r => r.Contains("grant_type=password&username=player1&password=Secret1"));
            Assert.Contains(" 200 ", host.Sent("/api/resources_info/" + game + "/").Single());
            Assert.Equal(64, Cache.Instance.GetTexture(QuaviRex.WebAPI.Instance.resourceInfo.resource_image).width);
            foreach (Questions q in QuaviRex.WebAPI.Instance.resourceInfo.questions)
            {
                // Question order n gives an image n*10 wide and a recording of n seconds, matching
                // what CreateGame sent for word n-1.
                Assert.Equal((int)q.order * 10, Cache.Instance.GetTexture(q.question_image).width);
                Assert.Equal(q.order, Cache.Instance.GetAudioClip(q.question_sound).length, 2);
            }
            Assert.Equal("player1", PlayerPrefs.GetString("Username"));
            // The loading panel has to be gone once the game is shown.
            Assert.Null(s.Popups.GetComponentInChildren<LoadingPanel>());
            StandIn.Frame();
            Assert.Equal("cat", s.Game.currentWord);
            // The first word does not spawn any wasp.
            Assert.Empty(Object.FindObjectsOfType<Wasp>());
            StandIn.RunFrames(330);
            Assert.Contains(host.Sent("/o/token/"), r => r.Contains("grant_type=refresh_token"));
        }
    }

    // Job 1, without autologin: the token the start stored is refreshed instead of signing in again.
    [Fact]
    public void WithoutAutologinTheStoredTokenIsRefreshed()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "player2", "sun");
            // The game's picture and recording are gone from the server: their downloads fail.
            Host.Get<PlatformServer.Store>(host.Server, "store").MediaFiles.Clear();
            BeeScene s = OpenGame(host, game, "player2");
            // The refresh token is read before the game finishes loading, so the later check
            // proves that this exact stored token was the one sent.
            string refresh = SybeNex.ValleRa.Instance.GetRefreshToken();
            Assert.True(Host.RunUntil(() => s.Game.gameObject.activeSelf));
            Assert.Contains(host.Sent("/o/token/"), r => r.Contains("grant_type=refresh_token&refresh_token=" + refresh));
            Assert.Equal("player2", PlayerPrefs.GetString("Username"));
            Questions q = QuaviRex.WebAPI.Instance.resourceInfo.questions.Single();
            Assert.Null(Cache.Instance.GetTexture(q.question_image));
            Assert.Null(Cache.Instance.GetAudioClip(q.question_sound));
            // Without a picture, the frame that holds the pause-menu image is expected to be
            // hidden.
            Assert.True(Host.RunUntil(() => !s.Pause.image.transform.parent.gameObject.activeSelf));
        }
    }

    [Fact]
    public void FailedLoginShowsTheErrorAndDropsTheStoredRefreshToken()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "player3", "sun");
            BeeScene s = OpenGame(host, game, "player3", "Secret1", "Wrong");
            // Confirms that the start scene did store a refresh token, so the later empty value
            // shows that the failed login removed it.
            Assert.NotEqual("", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("REFRESH_TOKEN"));
            Assert.True(Host.RunUntil(() => s.Error != null));
            Assert.Equal("Login error: Invalid username and / or password.", s.Error);
            Assert.Equal("", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("REFRESH_TOKEN"));
            // A failed sign-in stops loading before the game data is requested.
            Assert.Empty(host.Sent("/api/resources_info/"));
            Assert.False(s.Game.gameObject.activeSelf);
        }
    }

    [Fact]
    public void GameWithNoQuestionsShowsNoQuestionsAndStaysHidden()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "player4");
            BeeScene s = OpenGame(host, game, "player4");
            Assert.True(Host.RunUntil(() => s.Error != null));
            Assert.Equal("This game has no questions.", s.Error);
            // A few more frames confirm that the game stays hidden rather than appearing after the
            // error.
            StandIn.RunFrames(5);
            Assert.False(s.Game.gameObject.activeSelf);
        }
    }

    // Job 2: the words come in order with their picture and sound; the right next letter joins the word, a wrong one
    // and a wasp each cost a life; a finished word brings the next word and a life back; pause stops the flight.
    [Fact]
    public void PlayerSpellsTheWordsInOrderAndLosesLivesToWrongLettersAndWasps()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "speller", "zoo", "buzz");
            BeeScene s = OpenGame(host, game, "speller");
            // Normal mode is chosen while loading is still running, before the pause menu appears.
            s.Game.SetNormalMode(); // the normal-mode button, pressed while the game loads
            Assert.True(Host.RunUntil(() => s.Pause.gameObject.activeSelf));
            Assert.Equal("zoo", s.Game.currentWord);
            // The first word has order 1, so its picture is 10 wide and its recording about 1
            // second long.
            Assert.Equal(10, s.Pause.image.sprite.texture.width);
            s.Game.OnReplaySound();
            Assert.InRange(Playing(s.Game.audioSource), 0.95f, 1.1f);
            Vector3 at = s.Bee.transform.position;
            StandIn.RunFrames(3);
            // Until the pause menu is resumed, the main bee stays where it started.
            Assert.Equal(at, s.Bee.transform.position);

            s.Pause.OnResume();
            Meet(s, Bees("z", false).First());
            // A wrong letter costs one of the three lives, leaving 2.
            Assert.Equal(2, s.LivesShown);
            FollowerBee first = Bees("z", true).Single();
            Meet(s, first);
            Assert.True(first.collected);
            // The first collected letter follows the main bee, and each letter after it follows
            // the one collected before it.
            Assert.Equal(s.Bee.transform, first.previousBee);
            Assert.NotEqual(at, s.Bee.transform.position);

            Wasp wasp = Object.FindObjectsOfType<Wasp>().Single();
            // Two triggers from the same wasp lower the lives only from 2 to 1.
            StandIn.Send(wasp.gameObject, "OnTriggerEnter2D", s.Bee.GetComponent<Collider2D>());
            StandIn.Send(wasp.gameObject, "OnTriggerEnter2D", s.Bee.GetComponent<Collider2D>());
            Assert.Equal(1, s.LivesShown);

            s.Game.OnPause();
            at = s.Bee.transform.position;
            // After OnPause the bee again stays put over several frames until it is resumed.
            StandIn.RunFrames(3);
            Assert.Equal(at, s.Bee.transform.position);
            s.Pause.OnResume();
            FollowerBee second = Bees("o", true).First();
            Meet(s, second);
            Assert.Equal(first.transform, second.previousBee);
            Meet(s, Bees("o", true).First());
            StandIn.RunFrames(45);
            Assert.Equal("buzz", s.Game.currentWord);
            // Finishing the word brings back one life (1 to 2) and shows the second word's
            // picture, 20 wide, with a recording of about 2 seconds.
            Assert.Equal(2, s.LivesShown);
            Assert.Equal(20, s.Pause.image.sprite.texture.width);
            s.Game.OnReplaySound();
            Assert.InRange(Playing(s.Game.audioSource), 1.95f, 2.1f);
        }
    }

    // Out of lives the rest of the word is shown in its slots and the game ends with the end screen.
    [Fact]
    public void OutOfLivesTheWordIsShownAndTheGameEnds()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "loser", "zoo");
            BeeScene s = OpenGame(host, game, "loser");
            s.Game.SetNormalMode();
            Assert.True(Host.RunUntil(() => s.Pause.gameObject.activeSelf));
            s.Pause.OnResume();
            // Every wrong follower for the first letter is met, and then the wasp hits, which
            // together use up all three lives.
            foreach (FollowerBee wrong in Bees("z", false))
                Meet(s, wrong);
            StandIn.Send(Object.FindObjectsOfType<Wasp>().Single().gameObject, "OnTriggerEnter2D", s.Bee.GetComponent<Collider2D>());

            Assert.Equal(0, s.LivesShown);
            // The word is read back through the followers attached to the first three world slots,
            // which must spell it in order.
            Assert.Equal("zoo", string.Concat(Enumerable.Range(0, 3).Select(i =>
                Object.FindObjectsOfType<FollowerBee>().Single(b => b.previousBee == s.WorldSlots.GetChild(i)).letter)));
            Assert.False(s.PauseButton.activeSelf);
            Assert.True(s.Bee.CheckPause());
            Assert.False(s.EndPanel.activeSelf);
            // The end panel does not appear at once; it is waited for for up to 80 steps, and the
            // lost game scores 0.
            Assert.True(Host.RunUntil(() => s.EndPanel.activeSelf, 80));
            Assert.Equal("0", s.End.score.text);
        }
    }

    // Wasps come by level: one flying across, then two that bounce, then a chaser, then a faster chaser, each at the
    // speed its prefab sets for its phase.
    [Fact]
    public void WaspsComeByLevelAndChasersFlyAtTheirChaseSpeed()
    {
        using (Host host = new Host())
        {
            // Four one-letter words give four levels, each ended at once by NextWord.
            int game = Setup(host, "runner", "z", "z", "z", "z");
            // The prefab's three speeds are given different values so the measured speed shows
            // which phase each wasp is in.
            BeeScene s = OpenGame(host, game, "runner", waspFields: w => { w.normalSpeed = 3; w.chaseSpeed = 6; w.fasterChaseSpeed = 9; });
            s.Game.SetNormalMode();
            Assert.True(Host.RunUntil(() => s.Pause.gameObject.activeSelf));
            s.Pause.OnResume();
            float[] speeds = new float[4];
            int[] counts = new int[4];
            for (int level = 0; level < 4; level++)
            {
                Wasp[] wasps = Object.FindObjectsOfType<Wasp>();
                counts[level] = wasps.Length;
                Vector3 at = wasps[0].transform.position;
                StandIn.Frame();
                // Speed is the distance moved in one frame divided by that frame's deltaTime; it
                // is rounded to two decimals before comparing.
                speeds[level] = (wasps[0].transform.position - at).magnitude / Time.deltaTime;
                if (level < 3)
                    NextWord(s);
            }
            // Worked levels: 1 wasp at 3, then 2 at 3, then 1 chaser at 6, then 1 at 9, and the
            // first wasp found is the one measured each time.
            Assert.Equal(new[] { 1, 2, 1, 1 }, counts);
            Assert.Equal(new[] { 3f, 3f, 6f, 9f }, speeds.Select(v => (float)System.Math.Round(v, 2)));
        }
    }

    // Job 3: the end screen shows the score, posts it and lists the scores highest first; a high five and a
    // reflection reach the server.
    [Fact]
    public void EndScreenPostsTheScoreListsScoresHighestFirstAndTakesHiFiveAndReflection()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "champ", "zoo");
            host.Register("rival1", "pw", 5);
            host.Register("rival2", "pw", 5);
            // The rivals' scores of 400 and 50 are posted before the game opens, so the player's
            // score has to land between them.
            host.Call("POST", "/api/scores/" + game + "/", host.Token("rival1", "pw"), "score=400");
            host.Call("POST", "/api/scores/" + game + "/", host.Token("rival2", "pw"), "score=50");
            BeeScene s = OpenGame(host, game, "champ");
            Assert.True(Host.RunUntil(() => s.Pause.gameObject.activeSelf));
            s.Pause.OnResume();
            SpellCurrentWord(s);
            Assert.True(Host.RunUntil(() => s.EndPanel.activeSelf, 60));

            // Spelling the one three-letter word without a mistake gives 300.
            Assert.Equal("300", s.End.score.text);
            Assert.True(Host.RunUntil(() => s.Scores.Length == 3));
            Assert.Contains("score=300", host.Sent("POST /api/scores/" + game + "/").Last());
            Assert.Equal(new[] { "rival1 400", "champ 300", "rival2 50" }, s.Scores);
            // The high-five image starts on the down sprite and switches to the up sprite once the
            // server has taken the high five.
            Assert.Equal(s.HiFiveDown, s.End.hiFive.sprite);

            s.End.HiFive();
            Assert.True(Host.RunUntil(() => s.End.hiFive.sprite == s.HiFiveUp));
            string token = host.Token("champ", "Secret1");
            Assert.Equal(1, (int)host.Call("GET", "/api/resources_info/" + game + "/", token)["hifive_count"]);

            // The reflection panel is opened by hand, filled in and sent; sending it closes the
            // panel but leaves the end panel open.
            s.End.reflectionPanel.Show(false);
            s.End.reflectionContent.text = "Bees are fun";
            s.End.Reflection();
            Assert.True(Host.RunUntil(() => !s.End.reflectionPanel.gameObject.activeSelf));
            Assert.True(s.EndPanel.activeSelf);
            Assert.Equal("Bees are fun", (string)host.Call("GET", "/api/reflections/" + game + "/", token)["comments"][0]);
        }
    }

    // A guest's end screen reads the scores without posting one, and its high five and reflection buttons are shut.
    [Fact]
    public void GuestOnlyReadsTheScores()
    {
        using (Host host = new Host())
        {
            int game = Setup(host, "maker", "zoo");
            // The maker's own score is the only POST to the scores endpoint, so the Single check
            // below shows that the guest posted none.
            host.Call("POST", "/api/scores/" + game + "/", host.Token("maker", "Secret1"), "score=200");
            BeeScene s = OpenGame(host, game, "guest", "guest");
            Assert.True(Host.RunUntil(() => s.Pause.gameObject.activeSelf));
            s.Pause.OnResume();
            SpellCurrentWord(s);
            Assert.True(Host.RunUntil(() => s.Scores.Length == 1, 80));

            Assert.Equal("maker 200", s.Scores.Single());
            Assert.Single(host.Sent("POST /api/scores/"));
            Assert.False(s.HiFiveButton.GetComponent<Button>().enabled);
            Assert.False(s.CommentsButton.GetComponent<Button>().enabled);
            // Calling HiFive directly, past the disabled button, still sends no high-five request
            // within the next frames.
            s.End.HiFive();
            StandIn.RunFrames(3);
            Assert.Empty(host.Sent("/api/hifive/"));
        }
    }
}
