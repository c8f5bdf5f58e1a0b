// 03_Gamelist authoring: create and edit a game and its questions, the graphics bank,
// recording and picking an image, on the part of 03_Gamelist these jobs use, built here as the scene holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a fresh Host, sets up the author's account and any games on the server through
/// host.Call, then signs in through the start scene and drives the forms built by Build. Assertions
/// read both the UI and the request bodies, which host.Sent returns for a path as text.
/// </summary>
public class AuthoringTests
{
    /// <summary>
    /// A 4×4 sprite with a given name, so each state sprite is a distinct instance that Assert.Same
    /// can tell apart.
    /// </summary>
    static Sprite Art(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// These sprites are shared statics because Recorder and the questions form receive these exact
    /// instances, and the tests compare by reference which one a UI2DSprite currently shows.
    /// </summary>
    static readonly Sprite RecordArt = Art("Record"), StopRecordArt = Art("StopRecord"), PlayArt = Art("Play"), StopPlayArt = Art("StopPlay"),
        Placeholder = Art("video-place-holder");

    /// <summary>
    /// Holds the components Build wires up, so tests reach the forms, the picture window, the list
    /// and the buttons without searching the hierarchy.
    /// </summary>
    class Authoring
    {
        public Transform Root;
        public Gamelist_Controller List;
        public CreateGameController Game;
        public CreateQuestionsController Questions;
        public GameObject PictureWindow;
        public LoadIcon Camera, Gallery;
        public OpenGraphicsBank BankButton;
        public PlayRecording PlayButton;
    }

    // Fields set as the inspector sets them, on a component added to an object built beforehand.
    static T Fill<T>(T target, params object[] fields)
    {
        // Reads the arguments as name/value pairs. The i + 1 < Length bound drops a trailing name
        // that has no value, so five arguments set two fields.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            Host.Set(target, (string)fields[i], fields[i + 1]);
        // Returns the component itself, so one expression can fill a component and assign it.
        return target;
    }

    /// <summary>
    /// The order of construction matters. The questions form comes first because the game form's
    /// CreateQuestion_Controller refers to it, and the game form comes before the list because the
    /// list's CreateGame field refers to it.
    /// </summary>
    static Authoring Build()
    {
        Authoring s = new Authoring { Root = new GameObject("UI Root").transform };
        Transform root = s.Root;
        // This one picker prefab serves the language, grade/subject and category pickers; Pick
        // reaches its copy through the picker's _instance.
        GameObject picker = StandIn.NewPrefab("Scrollpicker");
        picker.AddComponent<ScrollPicker>();

        Transform q = Host.Child(root, "CreateQuestions", false).transform;
        UI2DSprite picture = Host.Make<UI2DSprite>("Picture", q);
        UITable table = Host.Make<UITable>("Inputs", q);
        // InputTable and fieldsTable share one table, and Icon and Image share one picture. The
        // answer amounts are set to 3 to match the three objects Answers builds for each kind.
        s.Questions = Fill(q.gameObject.AddComponent<CreateQuestionsController>(), "InputTable", table, "fieldsTable", table, "Icon", picture,
            "Image", picture, "EmptyImage", Placeholder, "MainScroll", Host.Child(q, "Scroll").transform, "ErrorMessageTween", Host.Make<TweenAlpha>("Error", q),
            "Question_Input", Host.Make<UIInput>("Question", q), "Audio", Recorder(q), "Edit_Actions", Host.Child(q, "EditActions", false),
            "Edit_CurrentIndex", Host.Child(q, "EditIndex", false), "Create_Actions", Host.Child(q, "CreateActions"), "correctAnswers", Answers(q, "Correct"),
            "incorrectAnswers", Answers(q, "Incorrect"), "correctAnswerAmountToTheMaxOf10", 3, "incorrectAnswerAmountToTheMaxOf10", 3);
        // The play button's Record field is the questions form's recorder, so clicking it plays
        // that recorder's clip; the test then checks the AudioSource added here.
        s.PlayButton = Host.Make<PlayRecording>("PlayRecording", q, "Record", s.Questions.Audio);
        s.PlayButton.gameObject.AddComponent<UI2DSprite>();
        s.PlayButton.AudioSource = s.PlayButton.gameObject.AddComponent<AudioSource>();

        Transform f = Host.Child(root, "CreateGame", false).transform;
        // The language values are keys with ShouldBeLocalized set, while the tests pick by the
        // texts shown ("Spanish"). The subject picker starts on its title key until a game's
        // settings fill it.
        s.Game = Fill(f.gameObject.AddComponent<CreateGameController>(), "CreateQuestion_Controller", s.Questions,
            "EditQuestionsButtons", Host.Child(f, "EditButtons", false), "CreateQuestionButtons", Host.Child(f, "CreateButtons"),
            "TableOfFields", Host.Make<UITable>("Fields", f), "TitleInput", Host.Make<UIInput>("Title", f), "InstructionInput", Host.Make<UIInput>("Description", f),
            "LanguageScrollpicker", Host.Make<OpenScrollpicker>("Language", f, "Scrollpicker", picker, "Title", "create_language", "ShouldBeLocalized", true,
                "ShouldTriggerClosedEvent", false, "Values", new[] { new OpenScrollpicker.ScrollList { values = new[] { "lang_english", "lang_spanish" } } }),
            "SubjectScrollpicker", Host.Make<GradeSubjectScrollpicker>("GradeSubject", f, "Scrollpicker", picker, "Title", "create_gradesubject",
                "StartingValue", "create_gradesubject", "ShouldTriggerClosedEvent", false),
            "Icon", Host.Make<UI2DSprite>("Icon", f), "Audio", Recorder(f), "ErrorMessageTween", Host.Make<TweenAlpha>("Error", f), "TextToHide", Host.Child(f, "PickAPicture"));
        // Clicking this button places a GraphicsBank under the root, where the bank test finds it
        // with GetComponentInChildren; after a selection, none is left there.
        s.BankButton = Host.Make<OpenGraphicsBank>("GraphicsBankButton", f, "GraphicsBank", BankPrefab(picker));

        s.PictureWindow = Host.Child(root, "PictureWindow", false);
        // Camera and Gallery both name PictureWindow as the window to close, which the camera test
        // checks after a click.
        s.Camera = Host.Make<LoadIcon>("Camera", s.PictureWindow.transform, "TakeFromCamera", true, "WindowToClose", s.PictureWindow);
        s.Gallery = Host.Make<LoadIcon>("Gallery", s.PictureWindow.transform, "TakeFromGallery", true, "WindowToClose", s.PictureWindow);

        GameObject results = Host.Child(root, "Panel_Results");
        GameObject scroll = Host.Child(results.transform, "Scrollview_Results");
        // The result scroll view gets a UIScrollView, and the card grid is placed inside it; Cards
        // reads the game cards from that grid.
        scroll.AddComponent<UIScrollView>();
        s.List = Host.Make<Gamelist_Controller>("Gamelist", root, "Panel_Grades", Host.Child(root, "Panel_Grades", false), "Panel_Results", results,
            "Panel_Reviews", Host.Child(root, "Panel_Reviews", false), "Scrollview_Results", scroll, "PageTitleLabel", Host.Make<UILabel>("PageTitle", root),
            "NoResults", Host.Make<UILabel>("NoResults", root), "NoResultsMyGamesIcon", Host.Make<UI2DSprite>("NoGames", root),
            "NoResultsAssignIcon", Host.Make<UI2DSprite>("NoAssign", root), "LanguageParent", Host.Child(root, "Languages"),
            "GameCardGrid", Host.Make<UITable>("GameCardGrid", scroll.transform), "GameReviewGrid", Host.Make<UITable>("GameReviewGrid", root),
            "GameCard", CardPrefab(), "SearchInput", Host.Make<UIInput>("Search", root), "CreateGame", s.Game,
            "CreateGameButton", Button(root, "CreateGameButton"), "MyAssignmentsButton", Button(root, "MyAssignments"));
        return s;
    }

    static RecordAudio Recorder(Transform parent)
    {
        // DeleteRecording is built with the false flag; the record test expects it active once a
        // recording exists.
        RecordAudio record = Host.Make<RecordAudio>("Record", parent, "Record", RecordArt, "Stop_Record", StopRecordArt, "Stop_Play", StopPlayArt,
            "Play", PlayArt, "DeleteRecording", Host.Child(parent, "DeleteRecording", false));
        // The state sprite sits on the recorder's own object, which is where the record test reads
        // it.
        record.gameObject.AddComponent<UI2DSprite>();
        record.RecordingAudio = record.gameObject.AddComponent<AudioSource>();
        return record;
    }

    // Answer fields: slot 0 shows, the others wait for the add button.
    static GameObject[] Answers(Transform parent, string name)
    {
        // The second Select uses its index, so "Correct0" stays active while "Correct1" and
        // "Correct2" are deactivated; AddCorrectQuestionField later shows slot 1.
        return Enumerable.Range(0, 3).Select(i => Host.Make<UIInput>(name + i, parent).gameObject).Select((go, i) => { go.SetActive(i == 0); return go; }).ToArray();
    }

    static GameObject Button(Transform parent, string name)
    {
        UI2DSprite sprite = Host.Make<UI2DSprite>(name, parent);
        // The card's Settings and Delete take their UI2DSprite from the object returned here, so
        // sprite and collider sit on one object.
        sprite.gameObject.AddComponent<BoxCollider>();
        return sprite.gameObject;
    }

    static GameObject CardPrefab()
    {
        Transform c = StandIn.NewPrefab("GameCard").transform;
        // High5Renders is an empty array rather than null.
        Fill(c.gameObject.AddComponent<GameItemController>(), "MyGame", Host.Child(c, "MyGame", false), "OthersGame", Host.Child(c, "OthersGame", false),
            "AssignedPanel", Host.Child(c, "AssignedPanel", false), "ActionButton", Host.Make<UI2DSprite>("Action", c),
            "SettingsButton", Button(c, "Settings").GetComponent<UI2DSprite>(), "DeleteButton", Button(c, "Delete").GetComponent<UI2DSprite>(),
            "AssignStatus", Host.Make<UI2DSprite>("AssignStatus", c), "GameImage", Host.Make<UI2DSprite>("Image", c), "High5Renders", new UI2DSprite[0]);
        return c.gameObject;
    }

    static GameObject BankPrefab(GameObject picker)
    {
        GameObject details = StandIn.NewPrefab("Details");
        // The details prefab's ImageCanvas is created inside the prefab itself.
        details.AddComponent<GraphicsBankResultDetails>().ImageCanvas = Host.Make<UI2DSprite>("Canvas", details.transform);
        GameObject tile = StandIn.NewPrefab("Result");
        tile.AddComponent<UI2DSprite>();
        // Each result tile carries its own Border object, which the bank test reads to see which
        // tile is selected.
        Fill(tile.AddComponent<GraphicsBankResult>(), "Border", Host.Child(tile.transform, "Border", false), "DetailsPrefab", details);

        Transform b = StandIn.NewPrefab("GraphicsBank").transform;
        GameObject results = Host.Child(b, "Results");
        // ResultsPerPage is 3, so the bank test's eight-result listing splits 3, 3, 2 into "1/3"
        // to "3/3".
        Fill(b.gameObject.AddComponent<GraphicsBank>(), "SearchInput", Host.Make<UIInput>("Search", b), "Results", results,
            "CatScrollpicker", Host.Make<CategoryScrollpicker>("Category", b, "Scrollpicker", picker, "Title", "graphicsbank_category", "StartingValue", "graphicsbank_category"),
            "ResultsGrid", Host.Make<UIGrid>("Grid", results.transform), "ResultPrefab", tile, "LeftArrow", Host.Child(b, "Left"), "RightArrow", Host.Child(b, "Right"),
            "ResultsPerPage", 3, "Spinner", Host.Child(b, "Spinner", false), "NoResults", Host.Child(b, "NoResults", false));
        return b.gameObject;
    }

    // --- the user's part ---

    // The author, a teacher; answers their token.
    static string Author(Host host)
    {
        // SignIn stores this same name and password as the credentials, so the login there finds
        // this account.
        host.Register("author", "pw", 2);
        return host.Token("author", "pw");
    }

    // The author's stored login takes them from 01_Start to the game list, which then settles.
    static Authoring SignIn(Host host)
    {
        Authoring s = null;
        // The closure assigns s only when 03_Gamelist is built, so s stays null unless the scene
        // change happens; the RunUntil assertion below catches that case.
        StandIn.SceneBuilders["03_Gamelist"] = () => s = Build();
        // Credentials are stored before the start scene is built, and one frame passes before
        // Play.
        Globals.SetUserCredentials("author", "pw");
        SplashController splash = host.BuildStart();
        StandIn.Frame();
        splash.Play();
        Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
        Settle();
        return s;
    }

    // A request and its callback's waits (two seconds at most) on the loop's clock.
    static void Settle() => StandIn.RunFrames(50);

    static void Click(Component c) => StandIn.Send(c.gameObject, "OnClick");

    // Opens a picker, scrolls its first column to the text and confirms.
    static void Pick(OpenScrollpicker picker, string text)
    {
        // OnClick creates the picker copy; SetValue scrolls column 0 to the text, and OnConfirm
        // applies it.
        picker.OnClick();
        picker._instance.GetComponent<ScrollPicker>().SetValue(text, 0);
        picker._instance.GetComponent<ScrollPicker>().OnConfirm();
    }

    // Record, then stop.
    static void Record(RecordAudio recorder)
    {
        // The first click starts recording and the second stops it; the record test shows the
        // sprite going Record, StopRecord, Play.
        Click(recorder);
        Click(recorder);
    }

    /// <summary>
    /// Called again after each save rather than kept, so assertions see whichever cards the grid
    /// holds at that moment.
    /// </summary>
    static List<GameItemController> Cards(Authoring s) => s.List.GameCardGrid.GetComponentsInChildren<GameItemController>().ToList();

    static UIInput Answer(CreateQuestionsController q, bool correct, int slot) =>
        Host.Get<GameObject[]>(q, correct ? "correctAnswers" : "incorrectAnswers")[slot].GetComponent<UIInput>();

    /// <summary>
    /// Used once, to download the stored question sound and check that it has bytes.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    // --- set-up on the server, as earlier sessions left it ---

    static string Png(int width, int height) => "base64" + Convert.ToBase64String(PlatformServer.Store.BlankPng(width, height));

    // An English "3 ELA" game of the author's, published so the list shows it.
    static uint NewGame(Host host, string token, string title)
    {
        // grade_id 7 and subject_id 2 are the pair the edit test reads back as "3 ELA" and finds
        // again in the edit body.
        JToken created = host.Call("POST", "/api/create_resource/", token, null, new JObject { ["title"] = title, ["type_id"] = 5,
            ["description"] = "About " + title, ["grade_id"] = 7, ["subject_id"] = 2, ["game_id"] = 15, ["language_id"] = "1",
            ["base64_icon"] = Png(64, 32), ["base64_audio"] = "" }.ToString());
        host.Call("POST", "/api/change_status_resource/" + created["resource_id"] + "/", token, null, "{\"status_id\":6}");
        // The id comes from the create response; the tests compare it with card.Id through
        // ToString.
        return (uint)created["resource_id"];
    }

    static void NewQuestion(Host host, string token, uint game, string text, string[] correct, string[] incorrect)
    {
        // The sound is Microphone.Start with no device name, no loop, 1 second at 8000 Hz; the
        // edit test checks that the loaded Recording is 1 second long.
        host.Call("POST", "/api/create_question/" + game + "/", token, null, new JObject { ["title"] = text, ["description"] = text,
            ["correct_answers"] = new JArray(correct.Select(a => new JObject { ["text"] = a })),
            ["incorrect_answers"] = new JArray(incorrect.Select(a => new JObject { ["text"] = a })), ["base64_icon"] = Png(64, 32),
            ["base64_audio"] = Base64Encoder.EncodeAudioClip(Microphone.Start("", false, 1, 8000)) }.ToString());
    }

    static JToken Info(Host host, string token, object id) => host.Call("GET", "/api/resources_info/" + id + "/", token);

    // --- one test a job ---

    [Fact]
    public void CreateGameSendsItWithIconAndRecordingThenOpensTheQuestionEditor()
    {
        using (Host host = new Host())
        {
            string token = Author(host);
            Authoring s = SignIn(host);
            // The form is activated by hand, then a settle lets its start-up finish before fields
            // are filled.
            s.Game.gameObject.SetActive(true);
            Settle();

            s.Game.TitleInput.value = "Farm animals";
            // The assertion below expects "Spell the animal names", so the newline and extra
            // spaces collapse to single spaces before sending.
            s.Game.InstructionInput.value = "Spell the\n\n  animal names";
            // Picking Spanish makes the body carry language_id "2", and "3 ELA" makes it carry
            // grade_id "7" and subject_id "2".
            Pick(s.Game.LanguageScrollpicker, "Spanish");
            Pick(s.Game.SubjectScrollpicker, "3 ELA");
            s.PictureWindow.SetActive(true);
            // The image chosen from the gallery becomes the game icon sent as base64_icon.
            Click(s.Gallery);
            Record(s.Game.Audio);
            s.Game.SaveGameRequest();

            Assert.True(Host.RunUntil(() => s.Questions.gameObject.activeSelf));
            Assert.Equal("Add Question", s.Questions.Title);
            // No game is created on the server in this test, so exactly one create_resource body
            // is expected.
            string sent = host.Sent("/api/create_resource/").Single();
            foreach (string part in new[] { "\"title\":\"Farm animals\"", "\"description\":\"Spell the animal names\"", "\"language_id\":\"2\",",
                "\"grade_id\":\"7\",\"subject_id\":\"2\"", "\"base64_icon\":\"base64iVBOR", "\"base64_audio\":\"base64UklGR" })
                Assert.Contains(part, sent);

            Settle();
            GameItemController card = Cards(s).Single(c => c.Title == "Farm animals");
            // After settling, the list has asked resources_info once for the new card's id.
            Assert.Single(host.Sent("/api/resources_info/" + card.Id + "/"));
            JToken game = Info(host, token, card.Id);
            Assert.EndsWith(".png", (string)game["resource_image"]);
            Assert.EndsWith(".wav", (string)game["sound"]);

            // In Spanish the form starts on its own label for English, which goes up as English.
            Localization.language = "Spanish";
            s.Game.gameObject.SetActive(true);
            // Hiding and reopening between two activations starts a new game instead of continuing
            // the last one.
            s.Game.HidePanel();
            s.Game.gameObject.SetActive(true);
            s.Game.TitleInput.value = "Granja";
            s.Game.InstructionInput.value = "Animales";
            s.Game.SaveGameRequest();
            Settle();
            // Last() is used because by now two create_resource bodies have been sent.
            Assert.Contains("\"language_id\":\"1\"", host.Sent("/api/create_resource/").Last());

            // Without a connection the save shows its error and the form stays open.
            host.Server.Stop();
            s.Game.gameObject.SetActive(true);
            s.Game.TitleInput.value = "Granja";
            s.Game.InstructionInput.value = "Animales";
            s.Game.SaveGameRequest();
            // With the server stopped, the test waits until ErrorMessage is no longer empty.
            Assert.True(Host.RunUntil(() => !string.IsNullOrEmpty(s.Game.ErrorMessage)));
            Assert.True(s.Game.gameObject.activeSelf);
        }
    }

    [Fact]
    public void EditGameSettingsFromItsCardSavesAndTheCardShowsTheNewTitle()
    {
        using (Host host = new Host())
        {
            string token = Author(host);
            uint id = NewGame(host, token, "Old title");
            uint spanish = NewGame(host, token, "Animales");
            // Moves the second game to language_id "2", so the two games differ in language.
            host.Call("POST", "/api/edit_resource/" + spanish + "/", token, null, "{\"title\":\"Animales\",\"description\":\"Granja\",\"language_id\":\"2\"}");
            Authoring s = SignIn(host);

            GameItemController card = Cards(s).Single(c => c.Title == "Old title");
            card.OpenSettings();
            // The title, buttons and fields are set at once by OpenSettings, while the subject and
            // icon are only checked after a settle; the icon width 64 comes from Png(64, 32).
            Assert.Equal("Edit Game", s.Game.Title);
            Assert.True(s.Game.EditQuestionsButtons.activeSelf);
            Assert.Equal("Old title", s.Game.TitleInput.value);
            Settle();
            Assert.Equal("3 ELA", s.Game.SubjectScrollpicker.Value0);
            Assert.Equal(64, s.Game.Icon.sprite2D.texture.width);

            s.Game.TitleInput.value = "New title";
            s.Game.SaveGameRequest();
            // The card's title changes as soon as Save is called, before the request settles.
            Assert.Equal("New title", card.Title);
            Settle();

            string sent = host.Sent("/api/edit_resource/" + id + "/").Single();
            // Fields left untouched go out as stored: NewGame's description, grade and subject as
            // strings, and language "1".
            Assert.Contains("\"title\":\"New title\",\"description\":\"About Old title\",\"grade_id\":\"7\",\"subject_id\":\"2\",\"language_id\":\"1\"", sent);
            Assert.Equal("New title", Cards(s).Single(c => c.Id == id.ToString()).Title);

            // A second game, in the other language, keeps its own.
            Cards(s).Single(c => c.Title == "Animales").OpenSettings();
            Settle();
            Assert.Equal("Spanish", s.Game.LanguageScrollpicker.Value0);
            // A description with embedded quotes, used below to check that saving again leaves the
            // stored text unchanged.
            s.Game.InstructionInput.value = "Say \"muu\"";
            s.Game.SaveGameRequest();
            Settle();
            Assert.Contains("\"language_id\":\"2\"", host.Sent("/api/edit_resource/" + spanish + "/").Last());

            // Saved again, its quotes stay as they were stored.
            string description = (string)Info(host, token, spanish)["description"];
            Cards(s).Single(c => c.Title == "Animales").OpenSettings();
            Settle();
            s.Game.SaveGameRequest();
            Settle();
            Assert.Equal(description, (string)Info(host, token, spanish)["description"]);

            // Deleted meanwhile elsewhere: the server's refusal shows and the form stays open.
            Cards(s).Single(c => c.Title == "Animales").OpenSettings();
            Settle();
            // The game is deleted through the server directly, between opening the settings and
            // saving.
            host.Call("POST", "/api/delete_resource/" + spanish + "/", token);
            s.Game.SaveGameRequest();
            Settle();
            Assert.Equal("Not found.", s.Game.ErrorMessage);
            Assert.True(s.Game.gameObject.activeSelf);
        }
    }

    [Fact]
    public void AddQuestionsNumbersThemAfterTheGamesQuestionsAndStoresAnswersImageAndRecording()
    {
        using (Host host = new Host())
        {
            string token = Author(host);
            uint id = NewGame(host, token, "Fruit");
            NewQuestion(host, token, id, "Which is green?", new[] { "lime" }, new[] { "sun" });
            Authoring s = SignIn(host);
            CreateQuestionsController q = s.Questions;

            // The server no longer takes the session's token at the first load: it loads again, still adding.
            string live = SybeNex.ValleRa.Instance.GetAccessToken();
            // The stale token is set only around CreateQuestions and is restored before settling,
            // so the retried load uses the live token.
            SybeNex.ValleRa.Instance.UpdateAccessToken("stale");
            q.CreateQuestions(id);
            SybeNex.ValleRa.Instance.UpdateAccessToken(live);
            Settle();
            Assert.Equal("Add Question", q.Title);
            q.Question_Input.value = "Which one is a fruit?";
            Answer(q, true, 0).value = "apple";
            // Shows slot 1, which Answers left inactive, so "pear" can go into it.
            q.AddCorrectQuestionField();
            Answer(q, true, 1).value = "pear";
            Answer(q, false, 0).value = "rock";
            s.PictureWindow.SetActive(true);
            Click(s.Gallery);
            Record(q.Audio);
            q.SaveAndAddAnother();
            Assert.True(Host.RunUntil(() => q.Question_Input.value == ""));
            Settle();
            // After "save and add another", the extra answer slot is hidden again and the image
            // returns to the placeholder.
            Assert.False(Answer(q, true, 1).gameObject.activeSelf);
            Assert.Same(Placeholder, q.Image.sprite2D);

            q.Question_Input.value = "Which one is red?";
            Answer(q, true, 0).value = "cherry";
            Record(q.Audio);
            q.SaveQuestions();
            Assert.True(Host.RunUntil(() => !q.gameObject.activeSelf));

            JToken[] questions = Info(host, token, id)["questions"].ToArray();
            // The set-up's question keeps order 1, and the two added ones follow as 2 and 3, so
            // questions[1] is the first question added.
            Assert.Equal(new[] { 1, 2, 3 }, questions.Select(x => (int)x["order"]));
            Assert.Equal("Which one is a fruit?", (string)questions[1]["description"]);
            // Correct answers come before incorrect ones, each with its is_correct flag.
            Assert.Equal("apple:True,pear:True,rock:False", string.Join(",", questions[1]["answer"].Select(a => a["text"] + ":" + a["is_correct"])));
            Assert.EndsWith(".png", (string)questions[1]["question_image"]);
            Assert.EndsWith(".wav", (string)questions[1]["question_sound"]);
            // The second added question had no image picked after the reset, so its question_image
            // is empty, shown by nothing after the "|".
            Assert.Equal("Which one is red?|", questions[2]["description"] + "|" + questions[2]["question_image"]);

            // A save the server refuses (the game deleted meanwhile) shows its error and keeps the question.
            q.CreateQuestions(id);
            Settle();
            host.Call("POST", "/api/delete_resource/" + id + "/", token);
            q.Question_Input.value = "Lost?";
            Record(q.Audio);
            q.SaveQuestions();
            Settle();
            Assert.True(q.gameObject.activeSelf);
            Assert.Equal("Lost?", q.Question_Input.value);
            // The refused save leaves both the form and its text in place, with a message that
            // starts with the status code.
            Assert.StartsWith("404", q.ErrorMessage);
            GameEvents.OnLOCreated = null; // the refused save's handler goes with the app

            // Without a connection "add another" shows its own error.
            string refused = q.ErrorMessage;
            host.Server.Stop();
            q.AddAnother();
            Assert.True(Host.RunUntil(() => q.ErrorMessage != refused));
        }
    }

    [Fact]
    public void EditBrowseAndDeleteQuestionsFromTheGamesSettings()
    {
        using (Host host = new Host())
        {
            string token = Author(host);
            uint id = NewGame(host, token, "Pets");
            NewQuestion(host, token, id, "Cat?", new[] { "cat", "kitty" }, new[] { "dog" });
            NewQuestion(host, token, id, "Dog?", new[] { "dog" }, new[] { "cat", "cow" });
            Authoring s = SignIn(host);
            CreateQuestionsController q = s.Questions;

            Cards(s).Single().OpenSettings();
            Settle();
            s.Game.EditQuestions();
            // EditQuestions loads the game's questions and shows the first, with its position as
            // "1/2".
            Assert.True(Host.RunUntil(() => q.EditStatus == "1/2"));
            Settle();
            Assert.Equal("Edit Question", q.Title);
            Assert.Equal("Cat?", q.Question_Input.value);
            // Two correct answers fill correct slots 0 and 1, and the single incorrect one fills
            // incorrect slot 0.
            Assert.Equal("cat|kitty|dog", Answer(q, true, 0).value + "|" + Answer(q, true, 1).value + "|" + Answer(q, false, 0).value);
            Assert.Equal(64, q.Image.sprite2D.texture.width);
            Assert.Equal(1f, q.Audio.Recording.length);

            q.EditNext();
            // A second EditNext at the last question stays on "2/2".
            q.EditNext();
            Assert.Equal("2/2", q.EditStatus);
            Assert.Equal("Dog?", q.Question_Input.value);
            // "Dog?" has one correct answer, so correct slot 1 is hidden, while its second
            // incorrect answer "cow" shows in incorrect slot 1.
            Assert.False(Answer(q, true, 1).gameObject.activeSelf);
            Assert.Equal("cow", Answer(q, false, 1).value);
            q.EditPrev();
            Assert.Equal("1/2", q.EditStatus);
            // Back on "2/2", so DeleteQuestion removes "Dog?" and leaves "1/1" showing "Cat?".
            q.EditNext();

            q.DeleteQuestion();
            Assert.True(Host.RunUntil(() => q.EditStatus == "1/1"));
            Settle();
            Assert.Equal("Cat?", q.Question_Input.value);
            q.Question_Input.value = "Which is a cat?";
            Answer(q, false, 0).value = "fish";
            q.SaveQuestions();
            Assert.True(Host.RunUntil(() => !q.gameObject.activeSelf));

            JToken question = Info(host, token, id)["questions"].Single();
            Assert.Equal("Which is a cat?", (string)question["description"]);
            // The correct answers are kept, and the incorrect "dog" is replaced by "fish".
            Assert.Equal("cat,kitty,fish", string.Join(",", question["answer"].Select(a => a["text"])));
        }
    }

    [Fact]
    public void GraphicsBankSearchesPagesAndItsSelectedImageBecomesTheGameIcon()
    {
        using (Host host = new Host())
        {
            Author(host);
            Authoring s = SignIn(host);
            s.Game.gameObject.SetActive(true);
            Click(s.BankButton);
            GraphicsBank bank = s.Root.GetComponentInChildren<GraphicsBank>();
            Settle();

            bank.SearchInput.value = "dog";
            bank.Search();
            Settle();
            // A keyword search for "dog" yields one tile, and the body carries an empty
            // category_id.
            Assert.Single(bank.ResultsGrid.GetChildList());
            Assert.Contains("\"keyword\":\"dog\",\"category_id\":\"\"", host.Sent("/api/graphics_bank/").Last());

            bank.ShowAll();
            Settle();
            // Listing everything shows 3 tiles per page. Three NextPage calls from "1/3" stop at
            // "3/3", which holds 2 tiles with the right arrow hidden.
            Assert.Equal(3, bank.ResultsGrid.GetChildList().Count);
            Assert.Equal("1/3", bank.PageInformation);
            for (int i = 0; i < 3; i++)
            {
                bank.NextPage();
                Settle();
            }
            Assert.Equal("3/3", bank.PageInformation);
            Assert.Equal(2, bank.ResultsGrid.GetChildList().Count);
            Assert.False(bank.RightArrow.activeSelf);

            Pick(bank.CatScrollpicker, "Places");
            Settle();
            // Picking the "Places" category sends category_id "3" with an empty keyword.
            Assert.Contains("\"keyword\":\"\",\"category_id\":\"3\"", host.Sent("/api/graphics_bank/").Last());
            List<Transform> tiles = bank.ResultsGrid.GetChildList();
            Click(tiles[1]);
            // Clicking the second tile shows only its border, so exactly one tile is selected at a
            // time.
            Assert.Equal(new[] { false, true }, tiles.Select(t => t.GetComponent<GraphicsBankResult>().Border.activeSelf));
            bank.View();
            GraphicsBankResultDetails details = s.Root.GetComponentInChildren<GraphicsBankResultDetails>();
            Assert.Equal("Park", details.ImageName);
            // Selecting in the details closes the bank, which is checked after one frame, and sets
            // the game icon to the chosen image.
            details.Select();
            StandIn.Frame();

            Assert.Null(s.Root.GetComponentInChildren<GraphicsBank>());
            Assert.Equal(746, s.Game.Icon.width);

            // Without a connection a search hides its spinner and shows that nothing was found.
            Click(s.BankButton);
            Settle();
            bank = s.Root.GetComponentInChildren<GraphicsBank>();
            host.Server.Stop();
            bank.Search();
            // With the server stopped, a search ends with the spinner hidden and the no-results
            // object shown.
            Assert.True(Host.RunUntil(() => !bank.Spinner.activeSelf));
            Assert.True(bank.NoResults.activeSelf);
        }
    }

    [Fact]
    public void RecordStopPlayStopThenTheRecordingGoesUpWithTheQuestion()
    {
        using (Host host = new Host())
        {
            string token = Author(host);
            uint id = NewGame(host, token, "Sounds");
            Authoring s = SignIn(host);
            CreateQuestionsController q = s.Questions;
            q.CreateQuestions(id);
            Settle();
            RecordAudio recorder = q.Audio;
            UI2DSprite look = recorder.GetComponent<UI2DSprite>();
            // Before any click, the recorder shows RecordArt.
            Assert.Same(RecordArt, look.sprite2D);

            Click(recorder);
            Assert.Same(StopRecordArt, look.sprite2D);
            // The second click stops recording, shows Play and reveals DeleteRecording; the next
            // two clicks start and stop playback.
            Click(recorder);
            Assert.Same(PlayArt, look.sprite2D);
            Assert.True(recorder.DeleteRecording.activeSelf);
            Click(recorder);
            Assert.Same(StopPlayArt, look.sprite2D);
            Assert.True(recorder.RecordingAudio.isPlaying);
            Click(recorder);
            Assert.Same(PlayArt, look.sprite2D);
            Assert.False(recorder.RecordingAudio.isPlaying);
            Click(recorder);
            // The fifth click plays again, and this time the sprite must return to PlayArt on its
            // own as playback ends.
            Assert.True(Host.RunUntil(() => look.sprite2D == PlayArt, 250));
            Click(s.PlayButton);
            Assert.True(s.PlayButton.AudioSource.isPlaying);

            q.Question_Input.value = "Hear it?";
            q.SaveQuestions();
            Assert.True(Host.RunUntil(() => !q.gameObject.activeSelf));
            // The stored question_sound address is downloaded and must return bytes.
            Assert.NotEmpty(http.GetByteArrayAsync((string)Info(host, token, id)["questions"].Single()["question_sound"]).Result);
        }
    }

    [Fact]
    public void PickedCameraImageShowsInTheQuestionAndItsWindowCloses()
    {
        using (Host host = new Host())
        {
            uint id = NewGame(host, Author(host), "Photos");
            Authoring s = SignIn(host);
            s.Questions.CreateQuestions(id);
            Settle();

            s.PictureWindow.SetActive(true);
            Click(s.Camera);

            Assert.False(s.PictureWindow.activeSelf);
            // The camera image fills the question picture with the width and height asserted here,
            // and its window closes.
            Assert.Equal(256, s.Questions.Image.sprite2D.texture.width);
            Assert.Equal(373, s.Questions.Image.height);
        }
    }

    // --- rules and error paths ---

    [Fact]
    public void SettingsOfASecondGameShowItsOwnGradeAndSubjectAndNoEarlierRecording()
    {
        using (Host host = new Host())
        {
            string token = Author(host);
            NewGame(host, token, "First");
            uint second = NewGame(host, token, "Second");
            // Moves the second game to grade_id 5 and subject_id 1, which its settings show as "1
            // Math".
            host.Call("POST", "/api/edit_resource/" + second + "/", token, null, "{\"title\":\"Second\",\"description\":\"Numbers\",\"grade_id\":5,\"subject_id\":1}");
            Authoring s = SignIn(host);

            Cards(s).Single(c => c.Title == "First").OpenSettings();
            Settle();
            // A recording made on the first game's form must not carry over to the second game's
            // settings.
            Record(s.Game.Audio);
            s.Game.SaveGameRequest();
            Settle();
            Cards(s).Single(c => c.Title == "Second").OpenSettings();
            Settle();
            Assert.Equal("1 Math", s.Game.SubjectScrollpicker.Value0);
            Assert.Null(s.Game.Audio.Recording);
            s.Game.SaveGameRequest();
            Settle();

            string sent = host.Sent("/api/edit_resource/" + second + "/").Last();
            Assert.Contains("\"grade_id\":\"5\",\"subject_id\":\"1\"", sent);
            // With no recording, the edit body sends base64_audio as an empty string.
            Assert.Contains("\"base64_audio\":\"\"", sent);
        }
    }

    [Fact]
    public void AGameWithoutTitleOrDescriptionOrAQuestionWithoutTextOrRecordingShowsItsMessageAndSendsNothing()
    {
        using (Host host = new Host())
        {
            uint id = NewGame(host, Author(host), "Empty");
            Authoring s = SignIn(host);
            s.Game.gameObject.SetActive(true);
            Settle();
            s.Game.InstructionInput.value = "About it";
            s.Game.SaveGameRequest();
            // A missing title is reported first; with the title filled, a missing description is
            // reported next.
            Assert.Equal("Please enter a title.", s.Game.ErrorMessage);
            s.Game.TitleInput.value = "Quiz";
            s.Game.InstructionInput.value = "";
            s.Game.SaveGameRequest();
            Assert.Equal("Please enter a description.", s.Game.ErrorMessage);

            CreateQuestionsController q = s.Questions;
            q.CreateQuestions(id);
            Settle();
            // A recording without question text is refused with the question message.
            Record(q.Audio);
            q.SaveQuestions();
            Assert.Equal("Please enter a question.", q.ErrorMessage);
            q.Question_Input.value = "Quiet?";
            // NewRecording drops the recording, so the text-only question is refused with the
            // sound message.
            q.Audio.NewRecording();
            q.SaveAndAddAnother();
            Assert.Equal("Please record a sound.", q.ErrorMessage);
            Settle();
            Assert.Single(host.Sent("/api/create_resource/")); // the set-up's game
            // The validation failures send nothing; the one create_resource body is the set-up's.
            Assert.Empty(host.Sent("/api/create_question/"));
            // The handlers the refused saves leave on OnLOCreated (as Save's comment says) go with the app.
            GameEvents.OnLOCreated = null;
        }
    }
}
