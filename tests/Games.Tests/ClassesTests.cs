// 03_Gamelist: classes, kids, the scroll pickers and assigning a game. Each test signs in through 01_Start,
// builds what the scene and its prefabs hold, and clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNex.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the 03_Gamelist screens against a fresh Host for each test. Each test first creates
/// accounts, classes and kids through Host.Call. SignIn then registers a builder for 03_Gamelist,
/// starts 01_Start, presses Play, and waits until the scene is up and InformationController has its
/// classes. The builder helpers give components their fields by name, and they share one
/// ScrollPicker prefab and one add-class prefab across pickers and screens. Tests click, fill
/// inputs and choose picker rows, then check both the UI and the requests recorded by host.Sent.
/// </summary>
public class ClassesTests : IDisposable
{
    /// <summary>
    /// Every account and kid uses this password, so host.Token and SignIn can rebuild credentials
    /// from the user name alone.
    /// </summary>
    const string Password = "Secret1";
    /// <summary>
    /// Order matters: Fill writes its values by position, so values[0] is the username, [1] the
    /// password, [2] the first name and [3] the last name.
    /// </summary>
    static readonly string[] Inputs = { "Username_Input", "Password_Input", "FirstName_Input", "LastName_Input" };
    /// <summary>
    /// Field names as they stand; FormFields sets each one to a new UIToggle child of the same
    /// name.
    /// </summary>
    static readonly string[] Toggles = { "English_Toggle", "All_Toggle", "Spanish_Toogle" };
    /// <summary>
    /// Shared by every picker that Picker builds; Open takes the ScrollPicker from the _instance
    /// that a click produces.
    /// </summary>
    readonly GameObject picker = StandIn.NewPrefab("ScrollPicker");

    /// <summary>
    /// xUnit makes a new instance for each fact, so each test gets its own Host and server state.
    /// </summary>
    readonly Host host = new Host();

    /// <summary>
    /// Finishes the shared picker prefab before any test builds a picker on it.
    /// </summary>
    public ClassesTests()
    {
        Add<UILabel>(picker.transform, "Title");
        picker.AddComponent<ScrollPicker>();
    }

    public void Dispose()
    {
        host.Dispose();
    }

    /// <summary>
    /// Read on each access, so it reflects what the signed-in session has loaded.
    /// </summary>
    static InformationController Info { get { return Midelio.Singleton<InformationController>.Instance; } }
    /// <summary>
    /// Looked up by name each time; it exists only after SignIn's builder has created "UI Root".
    /// </summary>
    static Transform Root { get { return GameObject.Find("UI Root").transform; } }

    // --- the host's part: accounts and data on the server, the sign-in, the scene's objects and prefabs ---

    string Account(string user, int group)
    {
        host.Register(user, Password, group);
        // The token returned here authorises later Host.Call requests made as this user.
        return host.Token(user, Password);
    }

    int NewClass(string token, string name)
    {
        // The JSON is built by concatenation, so the name must hold no quote or backslash; the
        // result is the id from the server's reply.
        return (int)host.Call("POST", "/api/classes/", token, null, "{\"class_name\":\"" + name + "\"}")["id"];
    }

    // A kid of the token's parent, or a student of classId.
    int NewKid(string token, string user, string first, string last, int classId = 0)
    {
        // With classId 0 the class_id key is left out. For example, NewKid(t, "kim", "Kim", "Lee")
        // registers Kim under the token's account rather than a class. grade_id 7 and
        // learning_track_id 2 are fixed, and the edit test expects exactly these values sent back.
        return (int)host.Call("POST", "/api/students_register/", token, null, "{\"username\":\"" + user + "\",\"password\":\"" + Password + "\",\"firstname\":\""
            + first + "\",\"lastname\":\"" + last + "\",\"grade_id\":7,\"learning_track_id\":2" + (classId == 0 ? "" : ",\"class_id\":" + classId) + "}")["id"];
    }

    // 01_Start with the stored user, Play, and 03_Gamelist holding "UI Root" and what build adds.
    void SignIn(string user, Action build = null)
    {
        Globals.SetUserCredentials(user, Password);
        // Must be registered before BuildStart so that it runs when 03_Gamelist loads; it
        // overwrites whatever builder is already stored under that key.
        StandIn.SceneBuilders["03_Gamelist"] = () =>
        {
            new GameObject("UI Root");
            if (build != null)
                build();
        };
        SplashController splash = host.BuildStart();
        // Gives the splash some frames before Play is pressed.
        StandIn.RunFrames(20);
        splash.Play();
        // Waits for the sign-in data as well as the scene name, since Info.classes is what the
        // screens read.
        Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist" && Info.classes != null));
        // Lets the new scene's components run for a few frames before the test acts.
        StandIn.RunFrames(3);
    }

    static T Add<T>(Transform parent, string name, bool active = true) where T : Component
    {
        // With active false the child is created inactive, which is how panels that must be opened
        // start out.
        return Host.Child(parent, name, active).AddComponent<T>();
    }

    // A component on an existing object, its fields set as an inspector would.
    static T On<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        // fields alternate name and value. The loop steps by two and needs a complete pair, so
        // ("Table", t, "Kids", k) sets two fields, and a trailing name without a value is ignored.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            Host.Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    T Picker<T>(Transform parent, string title, params object[] fields) where T : OpenScrollpicker
    {
        // The title serves as the object's name and as its Title field; the shared prefab goes in
        // as Scrollpicker, and extra name and value pairs follow.
        return Host.Make<T>(title, parent, new object[] { "Scrollpicker", picker, "Title", title }.Concat(fields).ToArray());
    }

    static GameObject Button(Transform parent, string name)
    {
        GameObject button = Host.Child(parent, name);
        // The collider makes the object clickable, and callers take the UI2DSprite for fields that
        // expect a sprite.
        button.AddComponent<BoxCollider>();
        button.AddComponent<UI2DSprite>();
        return button;
    }

    // The inputs and language toggles that KidUI's and AddKid's forms share by name; "All" is on.
    static void FormFields(Component form)
    {
        foreach (string field in Inputs)
            Host.Set(form, field, Add<UIInput>(form.transform, field));
        foreach (string field in Toggles)
            Host.Set(form, field, Add<UIToggle>(form.transform, field));
        Host.Get<UIToggle>(form, "All_Toggle").value = true;
    }

    // KidUI as a list row (no inputs) or as the add / edit form.
    GameObject KidPrefab(string name, bool form, GameObject editForm = null)
    {
        GameObject prefab = StandIn.NewPrefab(name);
        // Every KidUI gets an EditButton as its first child, the edit form prefab (null for rows
        // without one) and a ClassData whose id is -1.
        KidUI ui = On<KidUI>(prefab, "EditButton", Host.Child(prefab.transform, "EditButton"), "EditKid_Prefab", editForm, "_cd", new ClassData { id = -1 });
        // Only forms get inputs; Names and NewForm tell rows from forms by whether Username_Input
        // is set.
        if (form)
        {
            FormFields(ui);
            ui.Grade_Spicker = Picker<GradesScrollpicker>(prefab.transform, "grade", "ShouldTriggerClosedEvent", false);
            ui.ErrorTween = Add<TweenAlpha>(prefab.transform, "Error");
        }
        return prefab;
    }

    static void Fill(KidUI form, params string[] values)
    {
        // values needs at least four entries, in the order of Inputs.
        for (int i = 0; i < Inputs.Length; i++)
            Host.Get<UIInput>(form, Inputs[i]).value = values[i];
    }

    // One add-class prefab, which the game list and My Classes both hold.
    GameObject addClass;
    /// <summary>
    /// Cached, so Gamelist and ClassesButton in the same test share one object; each test instance
    /// starts with none.
    /// </summary>
    GameObject AddClassPrefab()
    {
        if (addClass != null)
            return addClass;
        addClass = StandIn.NewPrefab("AddNewClass");
        On<Teacher_AddClass>(addClass, "ClassName_Input", Add<UIInput>(addClass.transform, "Name"),
            "ClassType_Input", Picker<ClassTypeScrollpicker>(addClass.transform, "class_type", "ShouldTriggerClosedEvent", false),
            "ClassGrade_Input", Picker<GradesScrollpicker>(addClass.transform, "grade", "ShouldTriggerClosedEvent", false));
        return addClass;
    }

    // The My Classes screen, opened from its button under "UI Root".
    Teacher_MyClasses ClassesButton()
    {
        // The screen is a prefab that the button instantiates when clicked, so Opened finds the
        // copy, not this object.
        GameObject screen = StandIn.NewPrefab("MyClasses");
        Transform t = screen.transform;
        // AddKid starts inactive, and the first test uses its activation as the sign that the
        // chosen class's students have loaded.
        On<Teacher_MyClasses_Controller>(screen, "Table", Add<UITable>(t, "Table"), "KidsGrid", Add<UITable>(t, "Kids"), "ScrollView", Add<UIScrollView>(t, "Scroll"),
            "SelectClass", Picker<ClassScrollpicker>(t, "select_class"), "AddKid", Host.Child(t, "AddKid", false), "SelectItem_Prefab", KidPrefab("Kid", false),
            "Addkid_Prefab", KidPrefab("AddKid", true), "AddClass_Prefab", AddClassPrefab());
        return Host.Make<Teacher_MyClasses>("MyClassesButton", Root, "Mykids_Prefab", screen);
    }

    // The My Kids panel of the game list, hidden until opened.
    MyKids_Controller MyKidsPanel()
    {
        // Starts inactive; the parent test without kids checks that the game list opens it, and
        // other tests activate it themselves.
        Transform t = Host.Child(Root, "MyKids", false).transform;
        // Rows carry a separate EditKid form prefab, while AddKid_Prefab is the form for new kids.
        return On<MyKids_Controller>(t.gameObject, "KidsTable", Add<UITable>(t, "Kids"), "ScrollView", Add<UIScrollView>(t, "Scroll"),
            "AddButton", Host.Child(t, "AddButton"), "Kid_Prefab", KidPrefab("Kid", false, KidPrefab("EditKid", true)), "AddKid_Prefab", KidPrefab("AddKid", true));
    }

    GameObject AssignPrefab()
    {
        GameObject item = StandIn.NewPrefab("Item");
        // Used for each student or kid row the assign panel lists; Image is where a kid's icon
        // appears.
        On<Assign_SelectItem>(item, "Image", Add<UI2DSprite>(item.transform, "Image"), "NameObject", Host.Child(item.transform, "Name"),
            "IsSelected", Add<UIToggle>(item.transform, "Selected"));
        GameObject panel = StandIn.NewPrefab("Assign");
        Transform t = panel.transform;
        ClassScrollpicker classes = Picker<ClassScrollpicker>(t, "select_class");
        // Starts hidden; tests expect a teacher's panel to show it and a parent's panel to keep it
        // hidden.
        classes.gameObject.SetActive(false);
        // AssignToMyself and KidsGrid start inactive, so the tests can observe when the panel
        // reveals them; DatePicker is built as a date picker.
        On<Assignment_Controller>(panel, "Assign_Table", Add<UITable>(t, "Table"), "AssignToMyself", Add<UIToggle>(t, "Myself", false),
            "ClassesGrid", Add<UIGrid>(t, "Classes"), "KidsGrid", Add<UIGrid>(t, "Kids", false), "ScrollView", Add<UIScrollView>(t, "Scroll"),
            "SelectItem_Prefab", item, "TitleInput", Add<UIInput>(t, "Message"), "SelectClass", classes, "ErrorMessageTween", Add<TweenAlpha>(t, "Error"),
            "DatePicker", Picker<OpenScrollpicker>(t, "date", "IsDate", true, "ShouldTriggerClosedEvent", false));
        return panel;
    }

    GameObject CardPrefab()
    {
        GameObject card = StandIn.NewPrefab("GameCard");
        Transform t = card.transform;
        // MyGame, OthersGame and AssignedPanel start hidden, and the card state checks read them
        // after assigning.
        On<GameItemController>(card, "MyGame", Host.Child(t, "MyGame", false), "OthersGame", Host.Child(t, "OthersGame", false),
            "AssignedPanel", Host.Child(t, "AssignedPanel", false), "AssignStatus", Add<UI2DSprite>(t, "AssignStatus"), "ActionButton", Add<UI2DSprite>(t, "Action"),
            "SettingsButton", Button(t, "Settings").GetComponent<UI2DSprite>(), "DeleteButton", Button(t, "Delete").GetComponent<UI2DSprite>(),
            "High5Renders", new UI2DSprite[0], "AssignPanel", AssignPrefab());
        return card;
    }

    // The game list with what its Start and the first-run prompts use.
    Gamelist_Controller Gamelist(GameObject myKids = null)
    {
        Transform r = Root;
        // Panel_MyKids is null unless a test passes the My Kids panel in.
        return Host.Make<Gamelist_Controller>("Gamelist", r, "CreateGameButton", Button(r, "CreateGame"), "MyAssignmentsButton", Button(r, "MyAssignments"),
            "SearchInput", Add<UIInput>(r, "Search"), "GameCardGrid", Add<UITable>(r, "Cards"), "Scrollview_Results", Add<UIScrollView>(r, "Results").gameObject,
            "Panel_Results", Host.Child(r, "PanelResults"), "Panel_Grades", Host.Child(r, "PanelGrades"), "Panel_Reviews", Host.Child(r, "PanelReviews"),
            "LanguageParent", Host.Child(r, "Languages"), "NoResults", Add<UILabel>(r, "NoResults"), "NoResultsMyGamesIcon", Add<UI2DSprite>(r, "NoMine"),
            "NoResultsAssignIcon", Add<UI2DSprite>(r, "NoAssigned"), "GameCard", CardPrefab(), "PrefabAddClass", AddClassPrefab(), "Panel_MyKids", myKids);
    }

    // --- the user's part ---

    // Waits for the picker's list, clicks it, and answers the panel that shows.
    static ScrollPicker Open(OpenScrollpickerWithRemoteData p)
    {
        // toSend counts columns, not rows, so this passes once the fetched list is in place even
        // if it is empty, which the empty-grades check relies on.
        Assert.True(Host.RunUntil(() => Host.Get<List<List<string>>>(p, "toSend").Count > 0));
        StandIn.Send(p.gameObject, "OnClick");
        // The click instantiates the picker prefab, and _instance is that copy.
        return p._instance.GetComponent<ScrollPicker>();
    }

    static List<string> Rows(ScrollPicker panel, int column = 0)
    {
        // A list of row texts for one column; the date picker has three columns.
        return Host.Get<List<List<string>>>(panel, "_columns")[column];
    }

    static void Choose(OpenScrollpickerWithRemoteData p, string text)
    {
        ScrollPicker panel = Open(p);
        // If text is missing, IndexOf gives -1, and the Assert on GetValue is what catches it.
        panel.Select(0, Rows(panel).IndexOf(text));
        Assert.Equal(text, panel.GetValue(0));
        panel.OnConfirm();
    }

    static List<string> Names(Component table)
    {
        // Rows keep child order, so the expected name arrays follow the order rows were added.
        return table.GetComponentsInChildren<KidUI>().Where(k => k.Username_Input == null).Select(k => k.FullName).ToList();
    }

    static KidUI NewForm(Component table)
    {
        // Single throws unless exactly one form is open in the table.
        return table.GetComponentsInChildren<KidUI>().Single(k => k.Username_Input != null);
    }

    static T Opened<T>() where T : Component
    {
        // GetComponentsInChildren skips inactive objects, so this returns the latest active copy
        // and picks up a form or panel opened again.
        return Root.GetComponentsInChildren<T>().Last();
    }

    // --- jobs ---

    [Fact]
    public void TeacherPicksAClassAndSeesItsStudents()
    {
        string token = Account("teacher1", 2);
        int room4 = NewClass(token, "Room 4");
        int room5 = NewClass(token, "Room 5");
        NewKid(token, "kim", "Kim", "Lee", room4);
        NewKid(token, "ana", "Ana", "Diaz", room4);
        Teacher_MyClasses button = null;
        SignIn("teacher1", () => button = ClassesButton());

        StandIn.Send(button.gameObject, "OnClick");
        Teacher_MyClasses_Controller screen = Opened<Teacher_MyClasses_Controller>();
        // Rows read "name (id)", one for each of the teacher's classes.
        ScrollPicker panel = Open(screen.SelectClass);
        Assert.Equal(new[] { "Room 4 (" + room4 + ")", "Room 5 (" + room5 + ")" }, Rows(panel));
        // Confirmed without a Select, so the first row, Room 4, is the choice, and its two
        // students are expected.
        panel.OnConfirm();
        Assert.True(Host.RunUntil(() => screen.AddKid.activeSelf, 40));

        Assert.Equal(new[] { "Kim Lee", "Ana Diaz" }, Names(screen.KidsGrid));
    }

    [Fact]
    public void ClassAccountWithoutClassesIsAskedToAddOneAndTheClassPickerShowsIt()
    {
        Account("room9", 4);
        Teacher_MyClasses button = null;
        // Gamelist is built so that its first-run prompt opens the add-class form for an account
        // with no classes.
        SignIn("room9", () => { Gamelist(); button = ClassesButton(); });
        Teacher_AddClass form = Opened<Teacher_AddClass>();
        Assert.StartsWith("AddNewClass", form.name);
        StandIn.Send(button.gameObject, "OnClick");
        ClassScrollpicker classes = Opened<Teacher_MyClasses_Controller>().SelectClass;
        // Before any class exists the picker opens empty; it is cancelled so the next Open starts
        // clean.
        Assert.Empty(Rows(Open(classes)));
        classes._instance.GetComponent<ScrollPicker>().OnCancel();

        // Sent without a name, the class is refused and the form stays.
        form.AddNewClass();
        Assert.True(Host.RunUntil(() => host.Sent("POST /api/classes/").Count == 1));
        StandIn.RunFrames(3);
        // The form != null test uses Unity's equality, under which a destroyed object equals null.
        Assert.True(form != null && !host.Spinner.activeSelf);

        form.ClassName_Input.value = "Robins";
        Choose(form.ClassType_Input, "Reading group");
        Choose(form.ClassGrade_Input, "2");
        form.AddNewClass();
        Assert.True(Host.RunUntil(() => form == null));
        // The second request is the one that succeeded; grade "2" goes out as id "6", as "3" maps
        // to 7 and "K" to 4 elsewhere.
        Assert.Contains("\"grade_id\":\"6\"", host.Sent("POST /api/classes/")[1]);

        JToken created = host.Call("GET", "/api/classes/", host.Token("room9", Password))["classes"].Single();
        Assert.Equal("Robins", (string)created["name"]);
        // "Reading group" is stored as class type 2; "Math group" gives 3 below.
        Assert.Equal(2, (int)created["class_type_id"]);
        Assert.Equal(new[] { "Robins (" + created["id"] + ")" }, Rows(Open(classes)));
        classes._instance.GetComponent<ScrollPicker>().OnCancel();

        // A second class, from a new copy of the same form.
        Opened<Teacher_MyClasses_Controller>().AddClass();
        form = Opened<Teacher_AddClass>();
        form.ClassName_Input.value = "Bluebirds";
        Choose(form.ClassType_Input, "Math group");
        form.AddNewClass();
        Assert.True(Host.RunUntil(() => form == null));
        // Last is the class just created.
        JToken second = host.Call("GET", "/api/classes/", host.Token("room9", Password))["classes"].Last;
        Assert.Equal(3, (int)second["class_type_id"]);
        Assert.Equal(new[] { "Robins (" + created["id"] + ")", "Bluebirds (" + second["id"] + ")" }, Rows(Open(classes)));
    }

    [Fact]
    public void TeacherAddsAStudentToTheChosenClass()
    {
        string token = Account("teacher2", 2);
        int room = NewClass(token, "Room 4");
        NewKid(token, "kim", "Kim", "Lee", room);
        Teacher_MyClasses button = null;
        SignIn("teacher2", () => button = ClassesButton());
        StandIn.Send(button.gameObject, "OnClick");
        Teacher_MyClasses_Controller screen = Opened<Teacher_MyClasses_Controller>();
        // The teacher has one class, so confirming the default row picks it.
        Open(screen.SelectClass).OnConfirm();
        Assert.True(Host.RunUntil(() => Names(screen.KidsGrid).Count == 1, 40));

        screen.AddStudentToClass();
        KidUI form = NewForm(screen.KidsGrid);
        Fill(form, "leo", "pw1", "Leo", "Park");
        Choose(form.Grade_Spicker, "3");
        form.Save();
        // The longer bound allows for the request and the table rebuild.
        Assert.True(Host.RunUntil(() => Names(screen.KidsGrid).Count == 2, 100));

        Assert.Equal(new[] { "Kim Lee", "Leo Park" }, Names(screen.KidsGrid));
        // Last is the form's request, so the new student is tied to the chosen class.
        Assert.Contains("\"class_id\":" + room, host.Sent("/api/students_register/").Last());
        JToken leo = host.Call("GET", "/api/classes/", token)["classes"][0]["students"].Last;
        Assert.Equal("leo", (string)leo["username"]);
        // Grade "3" is stored as id 7.
        Assert.Equal(7, (int)leo["grade"]["id"]);
    }

    [Fact]
    public void ParentWithoutKidsIsShownMyKidsAndAddsOne()
    {
        Account("mom1", 3);
        MyKids_Controller kids = null;
        SignIn("mom1", () => Gamelist((kids = MyKidsPanel()).gameObject));
        Assert.True(kids.gameObject.activeSelf);
        // The message arrives after the kids load, so the test waits for it to be non-empty.
        Assert.True(Host.RunUntil(() => kids.Message != ""));
        // A parent starts with 5 places, and each kid takes one: 4 after Sam, 3 after Tia, 0 with
        // five kids.
        Assert.Equal("You can add 5 more students.", kids.Message);

        kids.AddKid_Button();
        KidUI form = NewForm(kids.KidsTable);
        Fill(form, "sam", "pw1", "Sam", "Ray");
        Choose(form.Grade_Spicker, "K");
        form.Save();
        Assert.True(Host.RunUntil(() => Names(kids.KidsTable).Count == 1));

        Assert.Equal("Sam Ray", Names(kids.KidsTable).Single());
        Assert.Equal("You can add 4 more students.", kids.Message);
        // "K" is stored as grade id 4; "1" gives 5 below.
        Assert.Equal(4, (int)host.Call("GET", "/api/students/", host.Token("mom1", Password))["students"].Single()["grade"]["id"]);

        // A second kid, from a new copy of the same form.
        kids.AddKid_Button();
        form = NewForm(kids.KidsTable);
        Fill(form, "tia", "pw1", "Tia", "Ray");
        Choose(form.Grade_Spicker, "1");
        form.Save();
        Assert.True(Host.RunUntil(() => Names(kids.KidsTable).Count == 2));
        Assert.Equal("You can add 3 more students.", kids.Message);
        Assert.Equal(5, (int)host.Call("GET", "/api/students/", host.Token("mom1", Password))["students"].Last["grade"]["id"]);
    }

    [Fact]
    public void ParentEditsAKidAndAnEditKidEntryOpensItFilled()
    {
        string token = Account("mom2", 3);
        int kim = NewKid(token, "kim", "Kim", "Lee");
        MyKids_Controller kids = null;
        SignIn("mom2", () => kids = MyKidsPanel());
        GameObject addKidPrefab = StandIn.NewPrefab("AddKid");
        Transform a = addKidPrefab.transform;
        // Builds an AddKid form with its inputs and toggles; the Spanish section starts active, so
        // the check below shows that loading a kid changes it.
        FormFields(On<AddKid>(addKidPrefab, "Table", Add<UITable>(a, "Table"), "EnglishSection", Host.Child(a, "English", false), "SpanishSection", Host.Child(a, "Spanish")));
        EditKid entry = Host.Make<EditKid>("Kid", Root, "AddKid_Prefab", addKidPrefab, "Image", Add<UI2DSprite>(Root, "Avatar"));
        // The entry takes the only kid from the signed-in data.
        entry.LoadSelectKid(Info.children.students.Single());
        StandIn.Send(entry.gameObject, "OnClick");
        AddKid addKid = Opened<AddKid>();
        Assert.Equal("Kim Lee", entry.Name);
        Assert.Equal(new[] { "Edit Student", "kim", "Kim", "Lee" }, new[] { addKid.Title, addKid.Username_Input.value, addKid.FirstName_Input.value, addKid.LastName_Input.value });
        // With English on, only the English section shows.
        Assert.True(addKid.English_Toggle.value && addKid.EnglishSection.activeSelf && !addKid.SpanishSection.activeSelf);

        kids.gameObject.SetActive(true);
        Assert.True(Host.RunUntil(() => Names(kids.KidsTable).Count == 1));
        KidUI row = kids.KidsTable.GetComponentInChildren<KidUI>();
        row.EditKid_Button();
        // The edit form is the row's second child, after the EditButton that KidPrefab made.
        KidUI form = row.transform.GetChild(1).GetComponent<KidUI>();
        Assert.Equal(new[] { "kim", "Kim", "Lee" }, new[] { form.Username_Input.value, form.FirstName_Input.value, form.LastName_Input.value });
        Assert.False(row.EditButton.activeSelf);
        // Opening and cancelling waits until the grades have arrived without changing the choice,
        // so Save sends the kid's grade unchanged.
        Open(form.Grade_Spicker).OnCancel();
        form.FirstName_Input.value = "Kimberly";
        form.Save();
        // Saving replaces the row: the old one is destroyed and a new row shows the new name.
        Assert.True(Host.RunUntil(() => row == null && Names(kids.KidsTable).SequenceEqual(new[] { "Kimberly Lee" })));

        string sent = host.Sent("/api/edit_student_profile/").Single();
        Assert.Contains("\"student_id\":" + kim, sent);
        // The unchanged grade and track go out as strings, "7" and "2".
        Assert.Contains("\"grade_id\":\"7\"", sent);
        Assert.Contains("\"learning_track_id\":\"2\"", sent);
    }

    [Fact]
    public void DeletingAKidRemovesItsCardAndFreesAPlace()
    {
        string token = Account("mom3", 3);
        // Five kids fill every place, so the add button must be hidden.
        foreach (string name in new[] { "Amy", "Ben", "Cal", "Dan", "Eve" })
            NewKid(token, name.ToLower(), name, "Fox");
        MyKids_Controller kids = null;
        SignIn("mom3", () => kids = MyKidsPanel());
        kids.gameObject.SetActive(true);
        Assert.True(Host.RunUntil(() => Names(kids.KidsTable).Count == 5));
        Assert.Equal("You can add 0 more students.", kids.Message);
        Assert.False(kids.AddButton.activeSelf);

        // Index 1 is Ben, since rows keep creation order.
        KidUI ben = kids.KidsTable.GetComponentsInChildren<KidUI>()[1];
        ben.EditKid_Button();
        // Deleting is done from the row's edit form, its second child.
        ben.transform.GetChild(1).GetComponent<KidUI>().DeleteKid();
        StandIn.RunFrames(3);

        Assert.Equal(new[] { "Amy Fox", "Cal Fox", "Dan Fox", "Eve Fox" }, Names(kids.KidsTable));
        // Deleting frees one place, and the add button shows again.
        Assert.Equal("You can add 1 more students.", kids.Message);
        Assert.True(kids.AddButton.activeSelf);
    }

    [Fact]
    public void RemotePickersFetchOnceAndAnswerTheChoice()
    {
        // A student of Room 4 signs in: the class list and the approvers are hers.
        string token = Account("teacher3", 2);
        int room = NewClass(token, "Room 4");
        NewKid(token, "pupil", "Pia", "Lund", room);
        // A second age level named "5-6".
        Host.Get<PlatformServer.Store>(host.Server, "store").Levels.Add(new PlatformServer.Named { Id = 9, RefId = 2, Name = "5-6", Order = 4 });
        // No builder, so the scene holds only "UI Root", and the pickers are built under it after
        // sign-in.
        SignIn("pupil");
        GradesScrollpicker grades = Picker<GradesScrollpicker>(Root, "grade");
        ClassTypeScrollpicker types = Picker<ClassTypeScrollpicker>(Root, "class_type");
        ClassScrollpicker classes = Picker<ClassScrollpicker>(Root, "select_class");
        BenchmarkScrollpicker benchmarks = Picker<BenchmarkScrollpicker>(Root, "benchmark");
        ReadingLevelScrollpicker levels = Picker<ReadingLevelScrollpicker>(Root, "level", "Benchmark_Spicker", benchmarks);
        MathScrollpicker math = Picker<MathScrollpicker>(Root, "math");
        ELAScrollpicker ela = Picker<ELAScrollpicker>(Root, "ela");
        GradeSubjectScrollpicker gradeSubjects = Picker<GradeSubjectScrollpicker>(Root, "grade_subject");
        CategoryScrollpicker categories = Picker<CategoryScrollpicker>(Root, "category", "StartingValue", "select_category");
        ApproverScrollpicker approvers = Picker<ApproverScrollpicker>(Root, "approver");
        RegisterGroupScrollpicker roles = Picker<RegisterGroupScrollpicker>(Root, "role");

        Assert.Equal(new[] { "Pre-K", "K", "1", "2" }, Rows(Open(grades)).Take(4));
        Choose(grades, "3");
        // Picker values are ids: "3" gives "7".
        Assert.Equal("7", grades.GetValue());
        Choose(types, "Math group");
        Assert.Equal("3", types.GetValue());
        // SetValue overrides the chosen id with the one given.
        types.SetValue("Art group", "5");
        Assert.Equal("5", types.GetValue());
        Choose(classes, "Room 4 (" + room + ")");
        Assert.Equal(room, classes.GetValue().id);
        Assert.Equal(new[] { "Guided Reading", "Ages" }, Rows(Open(benchmarks)));
        // A level picker whose levels have not arrived when the benchmark changes.
        ReadingLevelScrollpicker late = Picker<ReadingLevelScrollpicker>(Root, "level", "Benchmark_Spicker", benchmarks);
        Choose(benchmarks, "Ages");
        Assert.Equal(new[] { "Ages", "2" }, new[] { benchmarks.GetValue(), benchmarks.GetIDValue() });
        // "5-6" appears once among the Ages levels.
        Assert.Equal(new[] { "3-4", "5-6", "7-8" }, Rows(Open(levels)));
        // The picker built late shows the same levels.
        Assert.Equal(new[] { "3-4", "5-6", "7-8" }, Rows(Open(late)));
        Choose(levels, "5-6");
        Assert.Equal("6", levels.GetIDValue());
        benchmarks.SetValue("Lexile", "9");
        Assert.Equal("9", benchmarks.GetIDValue());
        Assert.All(Rows(Open(math)), r => Assert.EndsWith(" Math", r));
        Choose(math, "K Math");
        // "K Math" gives "201" and "1 ELA" gives "302".
        Assert.Equal("201", math.GetValue());
        Assert.All(Rows(Open(ela)), r => Assert.EndsWith(" ELA", r));
        Choose(ela, "1 ELA");
        Assert.Equal("302", ela.GetValue());
        Assert.Equal(28, Rows(Open(gradeSubjects)).Count);
        Choose(gradeSubjects, "3 ELA");
        // A grade-subject row yields both ids: "3 ELA" gives grade 7 and subject 2.
        Assert.Equal(new[] { "7", "2" }, new[] { gradeSubjects.GetGradeValue(), gradeSubjects.GetSubjectValue() });
        // Empty until a category is chosen.
        Assert.Equal("", categories.GetValue());
        Choose(categories, "Food");
        Assert.Equal("2", categories.GetValue());
        Choose(approvers, "teacher3");
        // The approver's value is the teacher's user id.
        Assert.Equal(host.Call("GET", "/api/users_info/", token)["id"].ToString(), approvers.GetValue());
        approvers.SetValue("nobody", "42");
        Assert.Equal("42", approvers.GetValue());
        Assert.Equal(new[] { "Teacher", "Parent" }, Rows(Open(roles)));
        Choose(roles, "Parent");
        // The role's value is unsigned: "Parent" gives 3.
        Assert.Equal(3u, roles.GetSelectedValue());

        // These counts cover the whole test: a list shared by several pickers and opens must be
        // fetched only once.
        foreach (string list in new[] { "grades", "classestypes", "benchmarks", "graphics_bank_categories", "get_approval_users", "users_groups" })
            Assert.Single(host.Sent("/api/" + list + "/"));
        Assert.Equal(2, host.Sent("/api/benchmarks_levels/").Count);
        Assert.Equal(3, host.Sent("/api/grades_subjects/").Count);
        // Counts every GET of classes made since sign-in.
        Assert.Equal(2, host.Sent("GET /api/classes/").Count);

        // An empty grade list shows an empty picker and hides the spinner.
        Host.Get<PlatformServer.Store>(host.Server, "store").Grades.Clear();
        // Built after the store is emptied; the picker opens with no rows.
        Assert.Empty(Rows(Open(Picker<GradesScrollpicker>(Root, "grade"))));
        Assert.False(host.Spinner.activeSelf);
    }

    // A published game of another teacher, and its card in the game list that user signs in to.
    GameItemController GameCard(string user)
    {
        string author = Account("author", 2);
        // The game is created by another account, so the card shows it as someone else's game.
        int game = (int)host.Call("POST", "/api/create_resource/", author, null, "{\"title\":\"Pets\",\"description\":\"Animals\",\"language_id\":1,\"game_id\":15}")["resource_id"];
        host.Call("POST", "/api/change_status_resource/" + game + "/", author, null, "{\"status_id\":6}");
        Gamelist_Controller list = null;
        SignIn(user, () => list = Gamelist());
        // Waits for the single published card before returning it.
        Assert.True(Host.RunUntil(() => list.GameCardGrid.transform.childCount == 1));
        return list.GameCardGrid.GetComponentInChildren<GameItemController>();
    }

    [Fact]
    public void TeacherAssignsAGameToAClassAndToHerself()
    {
        string token = Account("teacher4", 2);
        int room = NewClass(token, "Room 4");
        int kim = NewKid(token, "kim", "Kim", "Lee", room);
        int ana = NewKid(token, "ana", "Ana", "Diaz", room);
        int room5 = NewClass(token, "Room 5");
        // Kim gets an icon, so the first row's image can load below.
        host.Call("POST", "/api/edit_user_profile/", host.Token("kim", Password), null, "{\"base64_icon\":\"" + Convert.ToBase64String(PlatformServer.Store.BlankPng(4, 4)) + "\"}");
        GameItemController card = GameCard("teacher4");

        // The class first, then the panel opened again from a new copy, in Portuguese as a device in
        // that language sets it: the class again and herself.
        Assignment_Controller panel = null;
        for (int round = 0; round < 2; round++)
        {
            if (round == 1)
                Localization.language = "Portuguese";
            card.AssignAction();
            panel = Opened<Assignment_Controller>();
            Assert.True(panel.SelectClass.gameObject.activeSelf && panel.AssignToMyself.gameObject.activeSelf);
            if (round == 0)
            {
                // Room 5 first, so Room 4's rows are added to a grid already shown.
                Choose(panel.SelectClass, "Room 5 (" + room5 + ")");
                Assert.True(Host.RunUntil(() => panel.KidsGrid.gameObject.activeSelf));
            }
            Choose(panel.SelectClass, "Room 4 (" + room + ")");
            Assert.True(Host.RunUntil(() => panel.KidsGrid.transform.childCount == 2 && panel.KidsGrid.gameObject.activeSelf));
            Assert.Equal(new[] { "Kim Lee", "Ana Diaz" }, panel.KidsGrid.GetComponentsInChildren<Assign_SelectItem>().Select(i => i.Name));
            // The first row is Kim, whose icon must arrive as a sprite.
            Assert.True(Host.RunUntil(() => panel.KidsGrid.GetComponentInChildren<Assign_SelectItem>().Image.sprite2D != null));
            if (round == 1)
            {
                // Sent to no one, the assignment is refused and the panel stays with the error.
                panel.AssignLO();
                Assert.True(Host.RunUntil(() => !string.IsNullOrEmpty(panel.ErrorMessage)));
                Assert.True(panel.gameObject.activeSelf);
            }
            // Selects every listed student; in round 1 AssignToMyself is set later, just before
            // the final send.
            panel.SelectAll();
            if (round == 0)
            {
                panel.AssignLO();
                Assert.True(Host.RunUntil(() => !panel.gameObject.activeSelf));
                // Assigning only to students leaves the card's assigned panel hidden; it shows at
                // the end, once the teacher is included.
                Assert.False(card.AssignedPanel.activeSelf);
            }
        }
        DateTime now = DateTime.Now;
        // The date defaults to today, written as month abbreviation/day/year.
        Assert.Equal(now.ToString("MMM") + "/" + now.Day + "/" + now.Year, panel.DatePicker.ValueDate);
        Assert.Equal("Pets", panel.GameName);
        panel.AssignToMyself.value = true;
        panel.TitleInput.value = "Read it";
        StandIn.Send(panel.DatePicker.gameObject, "OnClick");
        ScrollPicker date = panel.DatePicker._instance.GetComponent<ScrollPicker>();
        // 12 months, 31 days and 5 years.
        Assert.Equal(new[] { 12, 31, 5 }, new[] { Rows(date, 0).Count, Rows(date, 1).Count, Rows(date, 2).Count });
        // Indexes 2, 14 and 1 pick the 3rd month, the 15th day and the 2nd year, so the date sent
        // is "03/15/" plus next year.
        date.Select(0, 2);
        date.Select(1, 14);
        date.Select(2, 1);
        date.OnConfirm();
        panel.AssignLO();
        Assert.True(Host.RunUntil(() => !panel.gameObject.activeSelf));

        // The first send got status 201.
        Assert.Contains(" 201 ", host.Sent("POST /api/assignment/")[0]);
        // Index 2 is the final send, after round 0's send and the refused one. Each record splits
        // on spaces into four parts, and the fourth is the JSON body.
        JObject sent = JObject.Parse(host.Sent("POST /api/assignment/")[2].Split(new[] { ' ' }, 4)[3]);
        Assert.Equal(card.Id, (string)sent["resource_id"]);
        // The students in row order, then the teacher's own id.
        Assert.Equal(kim + "," + ana + "," + Info.LoginData.id, (string)sent["user_ids"]);
        Assert.Equal("Read it", (string)sent["message"]);
        Assert.Equal("03/15/" + (now.Year + 1), (string)sent["date"]);
        Assert.True(card.AssignedPanel.activeSelf && !card.OthersGame.activeSelf);
        // The card keeps the message of its assignment.
        Assert.Equal("Read it", card.Message);
    }

    [Fact]
    public void ParentSeesHerKidsAndAssigningTheSameAgainClosesThePanel()
    {
        int kim = NewKid(Account("mom5", 3), "kim", "Kim", "Lee");
        GameItemController card = GameCard("mom5");

        for (int round = 0; round < 2; round++)
        {
            card.AssignAction();
            Assignment_Controller panel = Opened<Assignment_Controller>();
            // A parent's panel lists her kids directly, with no class picker.
            Assert.False(panel.SelectClass.gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => panel.KidsGrid.transform.childCount == 1 && panel.KidsGrid.gameObject.activeSelf));
            panel.SelectAll();
            panel.AssignLO();
            Assert.True(Host.RunUntil(() => !panel.gameObject.activeSelf));
        }

        List<string> sent = host.Sent("POST /api/assignment/");
        Assert.Contains("\"user_ids\":\"" + kim + "\"", sent[0]);
        Assert.Contains(" 201 ", sent[0]);
        // The repeated assignment got 400, yet the loop shows that the panel closed both times.
        Assert.Contains(" 400 ", sent[1]);
        Assert.False(card.AssignedPanel.activeSelf);
    }

    [Fact]
    public void KidFormShowsTheMessageOfAnEmptyFieldOrATakenUsername()
    {
        Account("mom6", 3);
        MyKids_Controller kids = null;
        SignIn("mom6", () => kids = MyKidsPanel());
        kids.gameObject.SetActive(true);
        kids.AddKid_Button();
        KidUI form = NewForm(kids.KidsTable);
        // Lets the new form run for a few frames before Save is pressed.
        StandIn.RunFrames(3);

        string[] messages = { "Please enter a username.", "Please enter a password.", "Please enter a first name.", "Please enter a last name." };
        for (int empty = 0; empty < 4; empty++)
        {
            string[] values = { "zed", "pw1", "Zed", "Cole" };
            // One field is blanked in each pass, so each message is checked alone.
            values[empty] = "";
            Fill(form, values);
            form.Save();
            Assert.Equal(messages[empty], form.ErrorMessage);
        }
        // None of the four refusals reached the server.
        Assert.Empty(host.Sent("/api/students_register/"));

        // "MOM6" is taken by the parent's own account, so the server refuses it.
        Fill(form, "MOM6", "pw1", "Zed", "Cole");
        form.Save();
        Assert.True(Host.RunUntil(() => host.Sent("/api/students_register/").Count == 1));
        StandIn.RunFrames(2);
        Assert.Equal("username: This field already exists", form.ErrorMessage);
        // The refused kid adds no row.
        Assert.Empty(Names(kids.KidsTable));
    }
}
