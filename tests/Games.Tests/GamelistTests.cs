// 03_Gamelist's jobs: games are set up on the stand-in server through its API, the
// jobs run through the project's own code on the scene built here as 03_Gamelist would hold it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GamelistTests
{
    /// <summary>
    /// Builds a 1x1 sprite with no texture and a centred pivot. The tests compare sprites with
    /// Assert.Same, so only each object's identity matters; the name just tells them apart in a
    /// failure message.
    /// </summary>
    static Sprite Art(string name)
    {
        Sprite sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// These are static, so every card prefab and both language buttons share these exact objects,
    /// and an assertion can check which one a component now shows by reference.
    /// </summary>
    static readonly Sprite SubmitArt = Art("Submit"), PendingArt = Art("Pending"), PublishedArt = Art("Published"),
        AssignArt = Art("Assign"), AssignedArt = Art("Assigned"), LikedArt = Art("Liked"), NotLikedArt = Art("NotLiked"),
        EnglishOn = Art("EnglishOn"), EnglishOff = Art("EnglishOff"), SpanishOn = Art("SpanishOn"), SpanishOff = Art("SpanishOff");

    // 03_Gamelist as the scene holds it: UI Root, the list's panels, grids, labels and toggles, and the
    // prefabs of a game card (with its rating and submit panels) and a review card.
    static Gamelist_Controller BuildGamelist()
    {
        Transform root = new GameObject("UI Root").transform;
        // Panel_Results is the parent of Scrollview_Results, and the controller's Panel_Results
        // field later gets scroll.transform.parent.gameObject, which is this same panel.
        GameObject scroll = Host.Child(Host.Child(root, "Panel_Results").transform, "Scrollview_Results");
        scroll.AddComponent<UIScrollView>();
        // Panel_Reviews starts inactive; NoResultsReview and GameReviewGrid are made under it, so
        // the review queue only shows once the controller activates this panel.
        GameObject reviews = Host.Child(root, "Panel_Reviews", false);
        GameObject languages = Host.Child(root, "Languages");
        // Host.Make sets each name/value pair on the controller while its object is inactive, then
        // activates it, so every field below is in place before the controller wakes.
        // Panel_Grades, Overlay and MyKids start inactive too.
        return Host.Make<Gamelist_Controller>("Gamelist", root,
            "Panel_Grades", Host.Child(root, "Panel_Grades", false), "Panel_Results", scroll.transform.parent.gameObject,
            "Panel_Reviews", reviews, "Panel_Overlay", Host.Child(root, "Overlay", false), "Panel_MyKids", Host.Child(root, "MyKids", false),
            "Scrollview_Results", scroll, "PageTitleLabel", Host.Make<UILabel>("PageTitle", root),
            "NoResults", Host.Make<UILabel>("NoResults", root), "NoResultsReview", Host.Make<UILabel>("NoResultsReview", reviews.transform),
            "NoResultsMyGamesIcon", Host.Make<UI2DSprite>("NoGamesIcon", root), "NoResultsAssignIcon", Host.Make<UI2DSprite>("NoAssignIcon", root),
            "LanguageParent", languages, "EnglishButton", Host.Make<UI2DSprite>("English", languages.transform), "English_Selected", EnglishOn,
            "English_Unselected", EnglishOff, "SpanishButton", Host.Make<UI2DSprite>("Spanish", languages.transform), "Spanish_Selected", SpanishOn,
            "Spanish_Unselected", SpanishOff, "GameCardGrid", Host.Make<UITable>("GameCardGrid", scroll.transform),
            "GameReviewGrid", Host.Make<UITable>("GameReviewGrid", reviews.transform), "GameCard", CardPrefab(), "GameReview", ReviewPrefab(),
            "SearchInput", Host.Make<UIInput>("Search", root), "CreateGameButton", Button(root, "CreateGame").gameObject,
            "MyAssignmentsButton", Button(root, "MyAssignments").gameObject);
    }

    /// <summary>
    /// The BoxCollider is added because the tests read GetComponent&lt;BoxCollider&gt;().enabled to
    /// check whether the settings, create and assignments buttons can be pressed.
    /// </summary>
    static UI2DSprite Button(Transform parent, string name)
    {
        UI2DSprite sprite = Host.Make<UI2DSprite>(name, parent);
        sprite.gameObject.AddComponent<BoxCollider>();
        return sprite;
    }

    static GameObject CardPrefab()
    {
        // The card's parts are assigned straight onto the prefab's component. Each child panel is
        // created inactive, so a test that finds one active knows the card turned it on.
        GameObject card = StandIn.NewPrefab("GameCard");
        Transform c = card.transform;
        GameItemController item = card.AddComponent<GameItemController>();
        item.MyGame = Host.Child(c, "MyGame", false);
        item.OthersGame = Host.Child(c, "OthersGame", false);
        item.AssignedPanel = Host.Child(c, "AssignedPanel", false);
        item.SubmitPopup = Host.Child(c, "SubmitPopup", false);
        item.VrIcon = Host.Child(c, "VrIcon", false);
        item.SettingsButton = Button(c, "Settings");
        item.DeleteButton = Button(c, "Delete");
        item.ActionButton = Host.Make<UI2DSprite>("Action", c);
        item.AssignStatus = Host.Make<UI2DSprite>("AssignStatus", c);
        item.GameImage = Host.Make<UI2DSprite>("Image", c);
        // Two high-five sprites; the high-five test checks that both switch between the Liked and
        // NotLiked art together.
        item.High5Renders = new[] { Host.Make<UI2DSprite>("High5", c), Host.Make<UI2DSprite>("High5Mine", c) };
        item.SubmitButton = SubmitArt;
        item.PendingButton = PendingArt;
        item.PublishedButton = PublishedArt;
        item.Assign = AssignArt;
        item.Assigned = AssignedArt;
        item.Liked = LikedArt;
        item.NotLiked = NotLikedArt;
        // Each card carries its own rating and submit panel prefabs; One<RateController>() and
        // One<SubmitGameController>() in the tests rely on only one such panel existing after a
        // card opens it.
        item.Rating_Panel = RatingPrefab();
        item.SubmitPanel = SubmitPrefab();
        return card;
    }

    static GameObject RatingPrefab()
    {
        GameObject panel = StandIn.NewPrefab("RatePanel");
        GameObject row = StandIn.NewPrefab("UserReview");
        // Each reflection row is a UserReview with a picture texture; the reflections test reads
        // UserReview.Review from the rows under ReviewGrid.
        row.AddComponent<UserReview>().ProfileImage = Host.Make<UITexture>("Picture", row.transform);
        RateController rate = panel.AddComponent<RateController>();
        rate.Review_Input = Host.Make<UIInput>("Reflection", panel.transform);
        rate.ReviewGrid = Host.Make<UIGrid>("Reviews", panel.transform);
        rate.OtherComments = Host.Child(panel.transform, "OtherComments", false);
        rate.UserReview_Prefab = row;
        return panel;
    }

    static GameObject SubmitPrefab()
    {
        GameObject panel = StandIn.NewPrefab("SubmitPanel");
        GameObject picker = StandIn.NewPrefab("Scrollpicker");
        picker.AddComponent<ScrollPicker>();
        Host.Make<UILabel>("Title", picker.transform);
        SubmitGameController submit = panel.AddComponent<SubmitGameController>();
        submit.MessageToApprover = Host.Make<UIInput>("Message", panel.transform);
        // The approver picker's Scrollpicker field gets the picker prefab, which holds a Title
        // label, and its Title field gets the text "submit_approver".
        submit.ApproverSP = Host.Make<ApproverScrollpicker>("Approver", panel.transform, "Scrollpicker", picker, "Title", "submit_approver");
        return panel;
    }

    static GameObject ReviewPrefab()
    {
        // The review card has its own Submit, Submitted and Rejected children, all made inactive,
        // for the controller to switch between.
        GameObject card = StandIn.NewPrefab("GameReview");
        Transform c = card.transform;
        GameReviewController review = card.AddComponent<GameReviewController>();
        review.GameImage = Host.Make<UI2DSprite>("Image", c);
        review.DeleteMessage = Host.Make<UIInput>("Message", c);
        review.Approval_Popup = Host.Child(c, "ApprovalPopup", false);
        review.Submit_Button = Host.Child(c, "Submit", false);
        review.Submitted_Button = Host.Child(c, "Submitted", false);
        review.Submitted_Rejected_Button = Host.Child(c, "Rejected", false);
        return card;
    }

    // A game as CreateGameController creates it (app 15, type 5), then given its status.
    static uint NewGame(Host host, string token, string title, int grade = 5, int language = 1, int status = 6)
    {
        // The game is created with the given token, so that user owns it. language_id is sent as a
        // string while grade_id is a number, and the new id is read from resource_id in the
        // answer.
        uint id = (uint)host.Call("POST", "/api/create_resource/", token, null, new JObject { ["title"] = title, ["type_id"] = 5,
            ["description"] = "About " + title, ["grade_id"] = grade, ["subject_id"] = 1, ["game_id"] = 15, ["language_id"] = language.ToString(),
            ["base64_icon"] = "", ["base64_audio"] = "" }.ToString())["resource_id"];
        // Status 1 skips the second call, so the game keeps whatever status the server gives it on
        // creation; any other status is set through change_status_resource.
        if (status != 1)
            host.Call("POST", "/api/change_status_resource/" + id + "/", token, null, "{\"status_id\":" + status + "}");
        return id;
    }

    static string User(Host host, string name, int group)
    {
        // Every user here has password "pw"; the token returned is the bearer token the other
        // helpers pass to Call.
        host.Register(name, "pw", group);
        return host.Token(name, "pw");
    }

    // The user's stored login takes them from 01_Start to the game list, which then settles.
    static Gamelist_Controller SignIn(Host host, string name, string password = "pw")
    {
        // The builder lambda assigns list, so when the splash switches to 03_Gamelist the
        // controller it builds is the one returned here.
        Gamelist_Controller list = null;
        // The builder is registered before the splash runs, so the scene change finds it.
        StandIn.SceneBuilders["03_Gamelist"] = () => list = BuildGamelist();
        // Stored credentials are set before the splash starts, so it signs in with them instead of
        // showing a login.
        Globals.SetUserCredentials(name, password);
        SplashController splash = host.BuildStart();
        StandIn.Frame();
        splash.Play();
        // RunUntil allows 400 frames by default and returns false if the scene never changes,
        // which fails the test here.
        Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
        // Settle lets the list's first search answer arrive and be laid out before any assertion.
        Settle();
        return list;
    }

    // A request and its callback's waits (two seconds at most) on the loop's clock.
    static void Settle()
    {
        StandIn.RunFrames(50);
    }

    // The cards the grid shows, top to bottom.
    static List<GameItemController> Cards(Gamelist_Controller list)
    {
        // A higher localPosition.y is higher on screen, so ordering by descending y gives
        // top-to-bottom order, whatever order the children were created in.
        return list.GameCardGrid.GetComponentsInChildren<GameItemController>().OrderByDescending(c => c.transform.localPosition.y).ToList();
    }

    static string Titles(Gamelist_Controller list)
    {
        // Titles are joined with commas, so an empty string means the grid shows no cards.
        return string.Join(",", Cards(list).Select(c => c.Title));
    }

    static GameItemController Card(Gamelist_Controller list, string title)
    {
        // Single throws when no card or more than one card has the title, so a missing card fails
        // the test here.
        return Cards(list).Single(c => c.Title == title);
    }

    static string LastBody(Host host, string path)
    {
        // Sent matches on a substring of each recorded request, and Last takes the newest match.
        // The assertions read each entry as starting with the method, path and status, followed by
        // the body; Last throws if nothing matched.
        return host.Sent(path).Last();
    }

    static T One<T>() where T : Component
    {
        // Fails when there are zero or several live components of the type, so a panel left over
        // from an earlier open fails the test.
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    static uint Id(Host host, string token)
    {
        return (uint)host.Call("GET", "/api/users_info/", token)["id"];
    }

    static void AssignTo(Host host, string token, uint game, uint user)
    {
        // user_ids and the date are sent as strings, and one user id is assigned per call.
        host.Call("POST", "/api/assignment/", token, null, "{\"resource_id\":" + game + ",\"user_ids\":\"" + user + "\",\"message\":\"Play it\",\"date\":\"Jan/9/2030\"}");
    }

    static void Submit(Host host, string token, uint game, uint approver)
    {
        // The approver's id goes in as a string in user_id.
        host.Call("POST", "/api/approval/", token, null, "{\"resource_id\":" + game + ",\"user_id\":\"" + approver + "\"}");
    }

    // A teacher with a class holding the student "kid" (password pw); answers the teacher's token.
    static string TeacherWithStudent(Host host)
    {
        string teacher = User(host, "teacher", 2);
        // The new class's id from the answer is what puts "kid" into that class.
        uint room = (uint)host.Call("POST", "/api/classes/", teacher, null, "{\"class_name\":\"Room 4\",\"class_type_id\":1}")["id"];
        host.Call("POST", "/api/students_register/", teacher, null, "{\"username\":\"kid\",\"password\":\"pw\",\"firstname\":\"Kim\",\"lastname\":\"Lee\",\"class_id\":" + room + "}");
        return teacher;
    }

    [Fact]
    public void BrowseAndSearchNarrowByKeywordsGradeAndLanguageAndClear()
    {
        using (Host host = new Host())
        {
            string token = User(host, "teacher", 2);
            NewGame(host, token, "Cats");
            NewGame(host, token, "Dogs", 6);
            NewGame(host, token, "Gatos", 5, 2);
            // Cats and Dogs are English (language 1), Gatos is Spanish (2), and "Draft cats" keeps
            // its created status. The start search finds neither Gatos nor the draft.
            NewGame(host, token, "Draft cats", status: 1);

            // The start searches all published games in English, the language the splash sets.
            Gamelist_Controller list = SignIn(host, "teacher");
            // Dogs was created after Cats and comes first, so the list is newest first.
            Assert.Equal("Dogs,Cats", Titles(list));
            Assert.Contains("\"app_name\":\"spellingbee\",\"my_games\":\"False\",\"lid\":1", LastBody(host, "/api/games/"));

            // OnlySearch reads the input's text and sends it as keywords; only "Cats" matches
            // "cat".
            list.SearchInput.value = "cat";
            list.OnlySearch();
            Settle();
            Assert.Equal("Cats", Titles(list));
            Assert.Contains("\"keywords\":\"cat\"", LastBody(host, "/api/games/"));

            // The grade button clears the grid (its onClick entry) and sends OnClick to ChangeGrade.
            list.SearchInput.value = "";
            // The ChangeGrade object is made with Index 5. DeleteOldEntries is called by hand, as
            // the grade button's own onClick entry would do before OnClick reaches ChangeGrade.
            ChangeGrade grade = Host.Make<ChangeGrade>("Grade1", null, "Controller", list, "Index", 5u);
            list.DeleteOldEntries();
            StandIn.Send(grade.gameObject, "OnClick");
            Settle();
            Assert.Equal("Cats", Titles(list));
            // Cats is the only English published game in grade 5; Dogs is grade 6.
            Assert.Contains("\"gid\":5", LastBody(host, "/api/games/"));

            // Selecting Spanish with the grade still at 5 leaves only Gatos, and the Spanish
            // button shows its selected art.
            list.SpanishSelected();
            Settle();
            Assert.Equal("Gatos", Titles(list));
            Assert.Contains("\"lid\":2", LastBody(host, "/api/games/"));
            Assert.Same(SpanishOn, list.SpanishButton.sprite2D);

            // A second SpanishSelected turns Spanish off. No lid is sent, so both grade-5 games
            // appear, while Dogs stays out because the grade filter remains.
            list.SpanishSelected();
            Settle();
            Assert.Equal("Gatos,Cats", Titles(list));
            Assert.DoesNotContain("\"lid\"", LastBody(host, "/api/games/"));
            Assert.Same(SpanishOff, list.SpanishButton.sprite2D);

            // ClearSearch drops the grade as well. All three published games come back, newest
            // first, and the input shows the "Search..." placeholder text.
            list.DeleteOldEntries();
            list.ClearSearch();
            Settle();
            Assert.Equal("Gatos,Dogs,Cats", Titles(list));
            Assert.Equal("Search...", list.SearchInput.value);
        }
    }

    [Fact]
    public void MyGamesAssignmentsAndCareerEachShowTheirListOrTheirEmptyText()
    {
        using (Host host = new Host())
        {
            // "other" owns Theirs, which gets the default status 6, and the teacher owns nothing
            // yet.
            uint theirs = NewGame(host, User(host, "other", 2), "Theirs");
            string token = User(host, "teacher", 2);
            Gamelist_Controller list = SignIn(host, "teacher");
            Assert.Equal("Theirs", Titles(list));

            list.DeleteOldEntries();
            // The career search sets its own page title, and Theirs is still listed there.
            list.SearchCareerVlearns();
            Settle();
            Assert.Equal("Career Games", list.PageTitleLabel.text);
            Assert.Equal("Theirs", Titles(list));

            // ToggleLanding switches to the user's own games (my_games True). The teacher has
            // none, so the no-results text and the my-games icon show.
            list.ToggleLanding();
            Settle();
            Assert.Equal("", Titles(list));
            Assert.Contains("\"my_games\":\"True\"", LastBody(host, "/api/games/"));
            Assert.Equal("No games found.", list.NoResults.text);
            Assert.True(list.NoResults.gameObject.activeSelf && list.NoResultsMyGamesIcon.gameObject.activeSelf);

            // Assignments are asked for with this app's game_id 15. With none yet, the assignment
            // empty text and icon show instead.
            list.OnlyAssigned();
            Settle();
            Assert.StartsWith("GET /api/assignment/?game_id=15/", LastBody(host, "/api/assignment/"));
            Assert.Equal("No assignments yet.", list.NoResults.text);
            Assert.True(list.NoResultsAssignIcon.gameObject.activeSelf);

            NewGame(host, token, "Mine", status: 1);
            // The teacher assigns Theirs to their own id, which gives the assignment list one
            // entry.
            AssignTo(host, token, theirs, Id(host, token));
            list.OnlyAssigned();
            Settle();
            Assert.Equal("Theirs", Titles(list));
            // The card reached through the assignments list shows its assigned panel.
            Assert.True(Card(list, "Theirs").AssignedPanel.activeSelf);

            list.ToggleLanding();
            Settle();
            // The second ToggleLanding returns to the user's games, where Mine appears even though
            // it keeps its created status.
            Assert.Equal("Mine", Titles(list));
        }
    }

    [Fact]
    public void GameCardShowsItsPanelAndStatusSpritesAndAnAssignedOnePlays()
    {
        using (Host host = new Host())
        {
            string other = User(host, "other", 2);
            // Theirs gets status 3 and Given the default 6. Given is then assigned to the teacher,
            // and the teacher's own three games get statuses 1, 2 and 6.
            NewGame(host, other, "Theirs", status: 3);
            uint assigned = NewGame(host, other, "Given");
            NewGame(host, other, "vr_test");
            string token = User(host, "teacher", 2);
            AssignTo(host, token, assigned, Id(host, token));
            NewGame(host, token, "Draft", status: 1);
            NewGame(host, token, "Waiting", status: 2);
            NewGame(host, token, "Approved", status: 6);

            // Newest first, as the server answers, also where the ids go from 9 to 10.
            Gamelist_Controller list = SignIn(host, "teacher");
            list.ToggleLanding();
            Settle();
            Assert.Equal("Approved,Waiting,Draft", Titles(list));
            // Each card among the user's own games shows the MyGame panel and hides OthersGame.
            Assert.True(Cards(list).All(c => c.MyGame.activeSelf && !c.OthersGame.activeSelf));
            GameItemController draft = Card(list, "Draft"), waiting = Card(list, "Waiting");
            Assert.Same(SubmitArt, draft.ActionButton.sprite2D);
            Assert.Same(PendingArt, waiting.ActionButton.sprite2D);
            Assert.Equal("Pending", waiting.CurrentStatus);
            // A card whose status reads "Pending" has its settings button's collider disabled, so
            // it can't be pressed.
            Assert.False(waiting.SettingsButton.GetComponent<BoxCollider>().enabled);
            // An own game with status 6 also shows the pending art, not the published art.
            Assert.Same(PendingArt, Card(list, "Approved").ActionButton.sprite2D);

            // OnlySearch lists games by others, where the cards show OthersGame along with the
            // published and assign states.
            list.OnlySearch();
            Settle();
            GameItemController theirs = Card(list, "Theirs"), given = Card(list, "Given");
            Assert.True(theirs.OthersGame.activeSelf);
            Assert.Same(PublishedArt, theirs.ActionButton.sprite2D);
            Assert.Same(AssignArt, theirs.AssignStatus.sprite2D);
            Assert.True(given.AssignedPanel.activeSelf);
            Assert.Same(AssignedArt, given.AssignStatus.sprite2D);
            // The VR icon shows on the game titled vr_test and not on Theirs.
            Assert.True(Card(list, "vr_test").VrIcon.activeSelf && !theirs.VrIcon.activeSelf);

            // The assigned card's action plays the game.
            given.AssignAction();
            Assert.True(Host.RunUntil(() => Host.Scene == "04_Game"));
            // The assigned game's id is what Globals holds once 04_Game opens.
            Assert.Equal(assigned, Globals.GetGameID());
        }
    }

    [Fact]
    public void HighFiveSendsHifiveAndShowsTheCountAndStateTheServerHolds()
    {
        using (Host host = new Host())
        {
            uint game = NewGame(host, User(host, "other", 2), "Cats");
            string token = User(host, "teacher", 2);
            GameItemController card = Card(SignIn(host, "teacher"), "Cats");

            card.High5();
            Settle();
            // The high-five POST went to this game's path and the server answered 200.
            Assert.StartsWith("POST /api/hifive/" + game + "/ 200", LastBody(host, "/api/hifive/"));
            // The server's count and the card's AmountLikes both read 1 after one press.
            Assert.Equal(1, (int)host.Call("GET", "/api/resources_info/" + game + "/", token)["hifive_count"]);
            Assert.Equal(1, card.AmountLikes);
            Assert.All(card.High5Renders, r => Assert.Same(LikedArt, r.sprite2D));

            // A second press shows the NotLiked art on both sprites; the counts aren't checked
            // after it.
            card.High5();
            Settle();
            Assert.All(card.High5Renders, r => Assert.Same(NotLikedArt, r.sprite2D));
        }
    }

    [Fact]
    public void ReflectionsShowTheLatestTwoAndANewOneIsPostedAndReloaded()
    {
        using (Host host = new Host())
        {
            string other = User(host, "other", 2);
            uint game = NewGame(host, other, "Cats");
            // Three reflections are posted in order by the game's owner before the teacher signs
            // in.
            foreach (string text in new[] { "first", "second", "third" })
                host.Call("POST", "/api/reflections/" + game + "/", other, null, "{\"reflection\":\"" + text + "\"}");
            NewGame(host, other, "Dogs");
            User(host, "teacher", 2);
            Gamelist_Controller list = SignIn(host, "teacher");
            GameItemController card = Card(list, "Cats");

            card.OpenCommentsPanelOther();
            Settle();
            RateController panel = One<RateController>();
            Func<string> rows = () => string.Join(",", panel.ReviewGrid.GetComponentsInChildren<UserReview>().Select(r => r.Review));
            // The panel shows the newest two reflections, newest first.
            Assert.Equal("third,second", rows());

            // The count of reflection POSTs is taken first so that an empty input can be shown to
            // send nothing.
            int sent = host.Sent("POST /api/reflections/").Count;
            panel.Review_Input.value = "";
            panel.SubmitReflection();
            Settle();
            Assert.Equal(sent, host.Sent("POST /api/reflections/").Count);

            panel.Review_Input.value = "Fun game";
            panel.SubmitReflection();
            Settle();
            Assert.Contains("\"reflection\":\"Fun game\"", LastBody(host, "POST /api/reflections/" + game + "/"));
            // After posting, the rows reload as the newest two, "Fun game" on top, and the input
            // is emptied.
            Assert.Equal("Fun game,third", rows());
            Assert.Equal("", panel.Review_Input.value);
            // The card's comment count goes from 3 to 4, while the other card's count stays 0.
            Assert.Equal(4, card.AmountComments);
            Assert.Equal(0, Card(list, "Dogs").AmountComments);
        }
    }

    [Fact]
    public void DeletingMyGameSendsDeleteResourceAndTheCardLeavesTheGrid()
    {
        using (Host host = new Host())
        {
            string token = User(host, "teacher", 2);
            uint old = NewGame(host, token, "Old", status: 1);
            NewGame(host, token, "Kept", status: 1);
            Gamelist_Controller list = SignIn(host, "teacher");
            list.ToggleLanding();
            Settle();

            Card(list, "Old").DeleteGame();
            Settle();
            // The delete went to the old game's path with a 200 answer, and only Kept is left in
            // the grid.
            Assert.StartsWith("POST /api/delete_resource/" + old + "/ 200", LastBody(host, "/api/delete_resource/"));
            Assert.Equal("Kept", Titles(list));
            // The server no longer finds the deleted resource.
            Assert.Equal("Not found.", (string)host.Call("GET", "/api/resources_info/" + old + "/", token)["detail"]);
        }
    }

    [Fact]
    public void StudentSubmitsToAnApproverAndTheCardTurnsPending()
    {
        using (Host host = new Host())
        {
            string teacher = TeacherWithStudent(host);
            // The game is created with the student's token, so the student owns this draft.
            uint game = NewGame(host, host.Token("kid", "pw"), "Kid game", status: 1);
            Gamelist_Controller list = SignIn(host, "kid");
            list.ToggleLanding();
            Settle();

            GameItemController card = Card(list, "Kid game");
            // For a student, PendingAction opens the submit panel, whose approver picker lists the
            // student's teacher first.
            card.PendingAction();
            Settle();
            Assert.Equal("teacher", One<ScrollPicker>().GetValue(0));
            One<ScrollPicker>().OnConfirm();
            // The server can't be reached: the card stays a draft and the panel stays open.
            host.Server.Stop();
            // With the server stopped, submitting fails and the card keeps its submit art.
            One<SubmitGameController>().SubmitForApproval();
            Settle();
            Assert.Same(SubmitArt, card.ActionButton.sprite2D);
            host.Server.Start();
            One<SubmitGameController>().SubmitForApproval();
            Settle();

            // After the server starts again, the approval request carries this game's id and the
            // teacher's user id as the approver.
            Assert.Contains("\"resource_id\":" + game + ",\"user_id\":\"" + Id(host, teacher) + "\"", LastBody(host, "/api/approval/"));
            Assert.Same(PendingArt, card.ActionButton.sprite2D);
            // The teacher's approval search now lists the game.
            Assert.Equal("Kid game", (string)host.Call("POST", "/api/search_approval/", teacher, null, "{}")["Resources"][0]["title"]);
        }
    }

    [Fact]
    public void TeacherSubmitSendsStatusSixAndClosingThePopupReloadsMyGames()
    {
        using (Host host = new Host())
        {
            string token = User(host, "teacher", 2);
            uint game = NewGame(host, token, "Mine", status: 1);
            Gamelist_Controller list = SignIn(host, "teacher");
            list.ToggleLanding();
            Settle();

            GameItemController card = Card(list, "Mine");
            // For a teacher, PendingAction sets status 6 directly instead of opening an approver
            // picker, then shows the submit popup.
            card.PendingAction();
            Settle();
            Assert.Contains("\"status_id\":6", LastBody(host, "/api/change_status_resource/" + game + "/"));
            Assert.True(card.SubmitPopup.activeSelf);
            card.CloseSubmitPopup();
            Settle();
            // The card is looked up again after the popup closes and the list reloads, and it now
            // shows the pending art.
            Assert.Same(PendingArt, Card(list, "Mine").ActionButton.sprite2D);
            Assert.Equal(6, (int)host.Call("GET", "/api/resources_info/" + game + "/", token)["status"]);
        }
    }

    [Fact]
    public void ReviewQueueListsWaitingGamesAndAcceptOrDeclineReloadsIt()
    {
        using (Host host = new Host())
        {
            string teacher = TeacherWithStudent(host), kid = host.Token("kid", "pw");
            uint first = NewGame(host, kid, "First", status: 1), second = NewGame(host, kid, "Second", status: 1);
            // Both student games are sent to the teacher for approval, First before Second.
            Submit(host, kid, first, Id(host, teacher));
            Submit(host, kid, second, Id(host, teacher));
            Gamelist_Controller list = SignIn(host, "teacher");
            // Each counter watches its own Button object. After the first requests settle, the
            // review button is shown and the assignments button is hidden for this teacher.
            AmountReviews reviews = Host.Make<AmountReviews>("Reviews", null, "Button", Host.Child(null, "ReviewsButton"));
            AmountAssigns assigns = Host.Make<AmountAssigns>("Assigns", null, "Button", Host.Child(null, "AssignsButton"));
            Settle();
            Assert.True(reviews.Button.activeSelf);
            Assert.False(assigns.Button.activeSelf);

            list.ShowGamesToReview();
            Settle();
            Func<string> queue = () => string.Join(",", list.GameReviewGrid.GetComponentsInChildren<GameReviewController>().Select(r => r.Title));
            // The review queue lists the waiting games newest first.
            Assert.Equal("Second,First", queue());

            list.GameReviewGrid.GetComponentsInChildren<GameReviewController>().Single(c => c.Title == "First").Accept();
            Settle();
            // Accept sends status 6 for that game, and the reloaded queue drops it.
            Assert.Contains("\"status_id\":6", LastBody(host, "/api/change_status_resource/" + first + "/"));
            Assert.Equal("Second", queue());

            list.GameReviewGrid.GetComponentInChildren<GameReviewController>().Decline();
            Settle();
            // Decline sends status 5, which leaves the queue empty with its empty text shown.
            Assert.Contains("\"status_id\":5", LastBody(host, "/api/change_status_resource/" + second + "/"));
            Assert.Equal("", queue());
            Assert.Equal("No reviews yet.", list.NoResultsReview.text);
        }
    }

    [Fact]
    public void OpeningAGameAndComingBackRunsTheLastSearchOrTheReviewQueueAgain()
    {
        using (Host host = new Host())
        {
            string teacher = TeacherWithStudent(host), kid = host.Token("kid", "pw");
            uint cats = NewGame(host, teacher, "Cats"), waiting = NewGame(host, kid, "Kid game", status: 1);
            NewGame(host, teacher, "Dogs");
            Submit(host, kid, waiting, Id(host, teacher));
            Gamelist_Controller list = SignIn(host, "teacher");
            // The 04_Game scene built here holds only a back button, which is enough to return to
            // the list.
            StandIn.SceneBuilders["04_Game"] = () => Host.Make<BackToGamelist>("Back");
            list.SearchInput.value = "cat";
            list.OnlySearch();
            Settle();

            // Sending OnClick to a card opens that game in 04_Game.
            StandIn.Send(Card(list, "Cats").gameObject, "OnClick");
            Assert.True(Host.RunUntil(() => Host.Scene == "04_Game"));
            Assert.Equal(cats, Globals.GetGameID());
            // Back rebuilds 03_Gamelist, which restores the last search text and runs the keyword
            // search again.
            list = Back();
            Assert.Equal("cat", list.SearchInput.value);
            Assert.Contains("\"keywords\":\"cat\"", LastBody(host, "/api/games/"));
            Assert.Equal("Cats", Titles(list));

            list.ShowGamesToReview();
            Settle();
            StandIn.Send(list.GameReviewGrid.GetComponentInChildren<GameReviewController>().gameObject, "OnClick");
            Assert.True(Host.RunUntil(() => Host.Scene == "04_Game"));
            Assert.Equal(waiting, Globals.GetGameID());
            // Coming back from a game opened in the review queue shows the reviews panel instead
            // of the results panel, with the queue loaded again.
            list = Back();
            Assert.True(list.Panel_Reviews.activeSelf && !list.Panel_Results.activeSelf);
            Assert.Equal("Kid game", list.GameReviewGrid.GetComponentInChildren<GameReviewController>().Title);
        }
    }

    // 04_Game's back button, then the game list as it settles.
    static Gamelist_Controller Back()
    {
        // OnClick on the back button changes the scene; Settle lets the rebuilt list finish its
        // first request.
        One<BackToGamelist>().OnClick();
        Settle();
        Assert.Equal("03_Gamelist", Host.Scene);
        // One fails if more than one list controller is live, so this also checks the scene change
        // left a single controller.
        return One<Gamelist_Controller>();
    }

    [Fact]
    public void AGuestStudentGetsTheGradePanelAndNoCreateOrAssignmentButtons()
    {
        using (Host host = new Host())
        {
            // Signing in with the guest name and password, which were never registered here, shows
            // the grade panel and sends no games request.
            Gamelist_Controller list = SignIn(host, "guest", "guest");
            Assert.True(list.Panel_Grades.activeSelf && !list.Panel_Results.activeSelf);
            Assert.Empty(host.Sent("/api/games/"));
            // The create and assignments buttons' colliders are disabled, so a guest can't press
            // them.
            Assert.False(list.CreateGameButton.GetComponent<BoxCollider>().enabled);
            Assert.False(list.MyAssignmentsButton.GetComponent<BoxCollider>().enabled);
        }
    }
}
