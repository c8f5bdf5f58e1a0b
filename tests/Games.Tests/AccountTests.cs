// Account and settings jobs: sign up, password reset, profile, sign out, language, settings screen, greeting and
// mute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SybeNex;
using UnityEngine;
using Xunit;

public class AccountTests
{
    // 01_Start with nothing stored: Play opens 02_Login, whose UI Root the test then fills.
    static Transform OpenLogin(Host host)
    {
        SplashController splash = host.BuildStart();
        // This frame delivers Start, if the splash declares one, before Play is called.
        StandIn.Frame();
        splash.Play();
        StandIn.Frame();
        Assert.Equal("02_Login", Host.Scene);
        // A new empty object made after the scene switch; the form helpers below hang their parts
        // under it.
        return new GameObject("UI Root").transform;
    }

    // A stored login: the start logs in and Play opens 03_Gamelist, whose UI Root the test then fills.
    static Transform LogIn(Host host, string username, string password)
    {
        Globals.SetUserCredentials(username, password);
        SplashController splash = host.BuildStart();
        StandIn.Frame();
        splash.Play();
        // This switch waits on a login request, which finishes at the earliest in the following
        // frame, so the test polls instead of running one frame as OpenLogin does.
        Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
        return new GameObject("UI Root").transform;
    }

    /// <summary>
    /// The property is read on each use, not cached, so after a restart it gives whatever instance
    /// the singleton holds then.
    /// </summary>
    static InformationController Info { get { return Midelio.Singleton<InformationController>.Instance; } }

    static GameObject PickerPrefab()
    {
        // This is the template handed to pickers as their Scrollpicker. Tests later take the
        // ScrollPicker from a picker's _instance, not from this prefab.
        GameObject picker = StandIn.NewPrefab("Scrollpicker");
        picker.AddComponent<ScrollPicker>();
        return picker;
    }

    static Sprite Image(int size)
    {
        // A square sprite over a whole new blank texture of the given side. Tests compare these by
        // reference, so only their identity matters there.
        return Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }

    // The registration panel as 02_Login holds it, or as the settings' RegistrationPanel prefab.
    static RegisterController RegisterForm(GameObject form)
    {
        // The form is kept inactive while its parts are wired, because StandIn sends Awake and
        // OnEnable only to active objects. The controller then sees every field set when the form
        // is switched on below. For a prefab panel, as in the profile test, nothing runs until a
        // copy is made.
        form.SetActive(false);
        Transform t = form.transform;
        RegisterGroupScrollpicker role = Host.Make<RegisterGroupScrollpicker>("Role", t, "Scrollpicker", PickerPrefab(), "Title", "register_role");
        UIInput username = Host.Make<UIInput>("Username", t);
        username.gameObject.AddComponent<BoxCollider>();
        RegisterController reg = form.AddComponent<RegisterController>();
        reg.Role_Input = role;
        reg.Username_Input = username;
        reg.FirstName_Input = Host.Make<UIInput>("FirstName", t);
        reg.LastName_Input = Host.Make<UIInput>("LastName", t);
        reg.Password_Input = Host.Make<UIInput>("Password", t);
        reg.Email_Input = Host.Make<UIInput>("Email", t);
        reg.GraphicsBank_Button = Host.Child(t, "GraphicsBank", false);
        reg.Icon = Host.Make<UI2DSprite>("Icon", t);
        reg.Avatar = Host.Child(t, "Avatar");
        reg.ErrorMessageTween = Host.Make<TweenAlpha>("Error", t);
        reg.FormGrid = Host.Make<UITable>("Grid", t);
        reg.Scrollview = Host.Make<UIScrollView>("Scroll", t);
        reg.Over18_Toggle = Host.Make<UIToggle>("Over18", t);
        form.SetActive(true);
        return reg;
    }

    /// <summary>
    /// Fills only the five text inputs; tests set the role and the age toggle separately.
    /// </summary>
    static void Type(RegisterController reg, string username, string password, string email, string first, string last)
    {
        reg.Username_Input.value = username;
        reg.Password_Input.value = password;
        reg.Email_Input.value = email;
        reg.FirstName_Input.value = first;
        reg.LastName_Input.value = last;
    }

    static ForgotController ForgotForm(Transform root)
    {
        // The same inactive-then-activate order as RegisterForm, so the controller wakes with its
        // fields set.
        GameObject go = Host.Child(root, "Forgot", false);
        ForgotController forgot = go.AddComponent<ForgotController>();
        forgot.Username_Input = Host.Make<UIInput>("Username", go.transform);
        forgot.Email_Input = Host.Make<UIInput>("Email", go.transform);
        forgot.MessageTween = Host.Make<TweenAlpha>("Message", go.transform);
        // The label sits on the tween's own object, so the message and its fade share one object.
        forgot.MessageLabel = forgot.MessageTween.gameObject.AddComponent<UILabel>();
        go.SetActive(true);
        return forgot;
    }

    // The settings screen of 03_Gamelist with its role views, list grid, row prefabs and class view.
    static SettingsController SettingsScreen(Transform root)
    {
        // The screen is built inactive and switched on at the end, like the forms above.
        GameObject go = Host.Child(root, "Settings", false);
        SettingsController settings = go.AddComponent<SettingsController>();
        settings.Student = Host.Child(go.transform, "Student");
        settings.Parent = Host.Child(go.transform, "Parent");
        settings.Teacher = Host.Child(go.transform, "Teacher");
        settings.NoAssignments = Host.Child(go.transform, "NoAssignments", false);
        settings.MyAssignmentsGrid = Host.Make<UIGrid>("Grid", go.transform);
        // The row templates are prefabs. The assignment row gets a Title label because the
        // assignments check reads the first UILabel under the grid.
        settings.AssignmentPrefab = StandIn.NewPrefab("AssignmentRow");
        settings.AssignmentPrefab.AddComponent<assignment>();
        Host.Make<UILabel>("Title", settings.AssignmentPrefab.transform);
        settings.ClassPrefab = StandIn.NewPrefab("ClassRow");
        settings.ClassPrefab.AddComponent<ClassUI>();
        GameObject kid = StandIn.NewPrefab("KidRow");
        kid.AddComponent<KidUI>();
        settings.Class = Host.Make<ClassController>("Class", go.transform, "KidsGrid", Host.Make<UIGrid>("Kids", go.transform), "KidPrefab", kid);
        // The class view starts hidden, because the test expects it to show only after a class row
        // is clicked.
        settings.Class.gameObject.SetActive(false);
        go.SetActive(true);
        return settings;
    }

    [Fact]
    public void SignUpRegistersLogsInAndTheNextStartLogsInByItself()
    {
        using (Host host = new Host())
        {
            // This one-second lifetime, with the 1.2 s sleep below, makes the sign-up's token
            // expire partway through the test.
            host.Server.TokenLifetimeSeconds = 1;
            RegisterController form = RegisterForm(Host.Child(OpenLogin(host), "RegistrationPanel"));
            // Registration needs a role, so the test waits until the picker has its first value
            // before opening it.
            Assert.True(Host.RunUntil(() => form.Role_Input.Value0 != null));
            form.Role_Input.OnClick();
            // _instance is the picker opened by OnClick. Setting Parent at index 0 and confirming
            // stands in for the user's choice.
            ScrollPicker roles = form.Role_Input._instance.GetComponent<ScrollPicker>();
            roles.SetValue("Parent", 0);
            roles.OnConfirm();
            Type(form, "ann", "Pw12345", "ann@example.com", "Ann", "Lee");
            form.Over18_Toggle.value = true;
            form.Register();

            Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
            // Choosing Parent is sent as group_id=3; that is the same number host.Register gets
            // for ann elsewhere, and access reads "parent".
            Assert.Contains("group_id=3", host.Sent("/api/users_register/").Single());
            Assert.Equal("parent", Info.access);
            Assert.Equal("Lee", Info.LoginData.last_name);

            // The sign-up's token expires: its refresh token gets a new one, and the waiting request goes out.
            Thread.Sleep(1200);
            // The count before the request lets the check below tell the new request from earlier
            // ones.
            int classes = host.Sent("/api/classes/").Count;
            InformationEvents.RequestClassesAndKids();
            // The newest classes request must have been answered with 200, so the expired token
            // did not leave it failing.
            Assert.True(Host.RunUntil(() => host.Sent("/api/classes/").Count > classes && host.Sent("/api/classes/").Last().Contains(" 200 ")));
            // Each refresh grant sent so far must have succeeded.
            Assert.All(host.Sent("grant_type=refresh_token"), r => Assert.Contains(" 200 ", r));

            // The next start: the engine starts over on the same data folder.
            StandIn.Reset();
            // Globals is static and StandIn.Reset leaves it alone, so its setup flag is cleared by
            // hand before the next start.
            Host.SetStatic(typeof(Globals), "bSetupComplete", false);
            SplashController splash = host.BuildStart();
            StandIn.Frame();
            splash.Play();
            Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
            // Only requests that carry ann's username and password are counted, so refresh grants
            // do not add to the two.
            Assert.Equal(2, host.Sent("/o/token/").Count(r => r.Contains("username=ann") && r.Contains("password=Pw12345")));
            Assert.Equal("Ann", Info.first_name);
        }
    }

    [Fact]
    public void SignUpShowsEmptyFieldsUncheckedAgeAndTakenNames()
    {
        using (Host host = new Host())
        {
            host.Register("taken", "pw", 2);
            RegisterController form = RegisterForm(Host.Child(OpenLogin(host), "RegistrationPanel"));
            Assert.True(Host.RunUntil(() => form.Role_Input.Value0 != null));
            // Baseline for checking that the two local errors below send nothing.
            int sent = host.Sent("/api/users_register/").Count;

            Type(form, "", "Pw1", "new@example.com", "Ann", "Lee");
            // The username is empty and the age box unchecked, yet the age error shows first; the
            // controller checks age before the username.
            form.Register();
            Assert.Equal(Localization.Get("over18_error"), form.ErrorMessage);
            form.Over18_Toggle.value = true;
            form.Register();
            Assert.Equal(Localization.Get("input_needusername"), form.ErrorMessage);
            // One frame passes, and still no register request has gone out, so both errors were
            // caught before sending.
            StandIn.Frame();
            Assert.Equal(sent, host.Sent("/api/users_register/").Count);

            // This differs from the registered "taken" only in case, and it must still be reported
            // as taken.
            form.Username_Input.value = "Taken";
            form.Register();
            Assert.True(Host.RunUntil(() => form.ErrorMessage == Localization.Get("error_username_taken")));
            form.Username_Input.value = "fresh";
            form.Email_Input.value = "taken@example.com";
            form.Register();
            Assert.True(Host.RunUntil(() => form.ErrorMessage == Localization.Get("error_email_taken")));
            Assert.Equal("02_Login", Host.Scene);
            // A failed sign-up stays on 02_Login and stores no username.
            Assert.Equal("", Globals.GetUsername());
        }
    }

    [Fact]
    public void ForgotPasswordWithMatchingUsernameAndEmailShowsEmailSent()
    {
        using (Host host = new Host())
        {
            host.Register("ann", "pw", 3);
            ForgotController forgot = ForgotForm(OpenLogin(host));
            forgot.Username_Input.value = "ann";
            forgot.Email_Input.value = "ann@example.com";
            forgot.ForgotPassword();

            Assert.True(Host.RunUntil(() => forgot.MessageLabel.text == Localization.Get("email_sent")));
            Assert.Equal(Color.green, forgot.MessageLabel.color);
            // Exactly one reset request went out, answered with 200.
            Assert.Contains(" 200 ", host.Sent("/api/forgot_password/").Single());
        }
    }

    [Fact]
    public void ForgotPasswordShowsEmptyFieldsAndMismatch()
    {
        using (Host host = new Host())
        {
            host.Register("ann", "pw", 3);
            ForgotController forgot = ForgotForm(OpenLogin(host));
            forgot.Username_Input.value = "ann";
            forgot.ForgotPassword();
            // The validation message is there right after the call, with no frame run, and the
            // request count below stays at zero.
            Assert.Equal(Localization.Get("forgotpass_validation"), forgot.MessageLabel.text);
            StandIn.Frame();
            Assert.Empty(host.Sent("/api/forgot_password/"));

            // Username and email no longer match, so the answer to the request shows the invalid
            // message in red.
            forgot.Email_Input.value = "other@example.com";
            forgot.ForgotPassword();
            Assert.True(Host.RunUntil(() => forgot.MessageLabel.text == Localization.Get("forgotpass_invalid")));
            Assert.Equal(Color.red, forgot.MessageLabel.color);
        }
    }

    [Fact]
    public void EditProfileOpensTheFilledFormAndSavingSendsItAndGoesBack()
    {
        using (Host host = new Host())
        {
            host.Register("teacher1", "Secret1", 2);
            Transform root = LogIn(host, "teacher1", "Secret1");
            // The panel is a prefab, so its controller gets no lifecycle messages; the click below
            // places a working copy under root.
            GameObject panel = StandIn.NewPrefab("RegistrationPanel");
            RegisterForm(panel);
            EditProfile button = Host.Make<EditProfile>("EditProfile", root, "RegistrationPanel", panel);
            StandIn.Send(button.gameObject, "OnClick");

            RegisterController form = root.GetComponentInChildren<RegisterController>();
            Assert.Equal("teacher1", form.Username_Input.value);
            Assert.Equal("teacher1@example.com", form.Email_Input.value);
            Assert.Equal("Tester", form.LastName_Input.value);
            // When editing, the password and role fields are hidden.
            Assert.False(form.Password_Input.gameObject.activeSelf);
            Assert.False(form.Role_Input.gameObject.activeSelf);
            form.FirstName_Input.value = "Tina";
            form.Email_Input.value = "tina@example.com";
            // A 6 by 6 picture chosen through the graphics bank becomes the new avatar, which the
            // server stores as a .png.
            GraphicsBankEvents.ImageConfirmed(Image(6));
            form.Register();

            // Saving closes the form; the wait ends once the reference compares equal to null.
            Assert.True(Host.RunUntil(() => form == null));
            // Spaces are removed so the match does not depend on how the JSON body is spaced.
            Assert.Contains("\"firstname\":\"Tina\"", host.Sent("/api/edit_user_profile/").Single().Replace(" ", ""));
            // The check reads the server's copy with a fresh token, not the game's cached data.
            JToken me = host.Call("GET", "/api/users_info/", host.Token("teacher1", "Secret1"));
            Assert.Equal("Tina", (string)me["first_name"]);
            Assert.Equal("tina@example.com", (string)me["email"]);
            Assert.EndsWith(".png", (string)me["avatar"]);
            Assert.Equal((string)me["avatar"], Globals.GetAvatarUrl());
            Assert.Equal("Tina", Info.LoginData.first_name);
            // Saving a profile leaves the stored password as it was.
            Assert.Equal("Secret1", Globals.GetPassword());
            StandIn.Send(button.gameObject, "OnClick");
            // Reopening the form shows the saved email, so the form is filled from the updated
            // data.
            Assert.Equal("tina@example.com", root.GetComponentInChildren<RegisterController>().Email_Input.value);

            // A student, on the next start, sends the names only.
            host.Register("kid1", "pw", 5);
            StandIn.Reset();
            Host.SetStatic(typeof(Globals), "bSetupComplete", false);
            root = LogIn(host, "kid1", "pw");
            StandIn.Send(Host.Make<EditProfile>("EditProfile", root, "RegistrationPanel", panel).gameObject, "OnClick");
            form = root.GetComponentInChildren<RegisterController>();
            Assert.False(form.Email_Input.gameObject.activeSelf);
            form.Register();
            Assert.True(Host.RunUntil(() => form == null));
            Assert.DoesNotContain("email", host.Sent("/api/edit_user_profile/").Last());
        }
    }

    [Fact]
    public void SignOutForgetsTheLoginAndPlayThenOpensLogin()
    {
        using (Host host = new Host())
        {
            host.Register("teacher1", "Secret1", 2);
            Transform root = LogIn(host, "teacher1", "Secret1");
            SplashController splash = null;
            // The builder for 01_Start keeps the splash it builds, so the test can call Play on
            // the start scene that SignOut opens.
            StandIn.SceneBuilders["01_Start"] = () => splash = host.BuildStart();
            GameObject button = Host.Child(root, "SignOut");
            button.AddComponent<SignOut>();
            StandIn.Send(button, "OnClick");

            Assert.Equal("01_Start", Host.Scene);
            Assert.Equal("", Globals.GetUsername());
            Assert.Equal("", Globals.GetPassword());
            // A few frames pass before Play, and the login still is not attempted since nothing is
            // stored.
            StandIn.RunFrames(5);
            splash.Play();
            StandIn.Frame();
            Assert.Equal("02_Login", Host.Scene);
            // Only the token request from LogIn was ever sent; after signing out, the start makes
            // no login attempt.
            Assert.Single(host.Sent("/o/token/"));
        }
    }

    [Fact]
    public void LanguagePickerSwitchesToSpanish()
    {
        using (Host host = new Host())
        {
            host.Register("ann", "pw", 3);
            Transform root = OpenLogin(host);
            OpenScrollpicker picker = Host.Make<OpenScrollpicker>("Language", root, "Scrollpicker", PickerPrefab(), "Title", "settings_language",
                "ShouldBeLocalized", true, "ShouldChangeLanguage", true,
                "Values", new[] { new OpenScrollpicker.ScrollList { values = new[] { "lang_english", "lang_spanish" } } });
            GameObject flag = Host.Child(root, "Flag", false);
            UI2DSprite shown = flag.AddComponent<UI2DSprite>();
            Sprite english = Image(2), spanish = Image(3);
            LocalizedSprite localized = flag.AddComponent<LocalizedSprite>();
            localized.English_Sprite = english;
            localized.Spanish_Sprite = spanish;
            flag.SetActive(true);
            // One frame lets the flag pick the English sprite before any switch.
            StandIn.Frame();
            Assert.Same(english, shown.sprite2D);

            picker.OnClick();
            ScrollPicker list = picker._instance.GetComponent<ScrollPicker>();
            list.SetValue("Spanish", 0);
            list.OnConfirm();

            Assert.Equal("Spanish", Localization.language);
            Assert.Equal("Spanish", PlayerPrefs.GetString("Language"));
            // Spanish is the second entry of Values, and Search.Language is expected to be 1 after
            // the switch.
            Assert.Equal(1u, InformationController.Search.Language);
            Assert.Equal("es", ValleRa.Instance.GetLanguage());
            // The picker shows the language's own name, not its key.
            Assert.Equal("Español", picker.Value0);
            // The flag changed within the confirm call, with no frame run in between.
            Assert.Same(spanish, shown.sprite2D);
        }
    }

    [Fact]
    public void SettingsShowsTheRoleViewClassesWithStudentsAndAssignmentsThatOpenTheGame()
    {
        using (Host host = new Host())
        {
            // The class, its student, a game resource and the teacher's own id are all set up on
            // the server directly, before the game logs in.
            host.Register("teacher1", "Secret1", 2);
            string token = host.Token("teacher1", "Secret1");
            int classId = (int)host.Call("POST", "/api/classes/", token, null, "{\"class_name\":\"Room 4\"}")["id"];
            host.Call("POST", "/api/students_register/", token, null, "{\"username\":\"kid1\",\"password\":\"pw\",\"firstname\":\"Kim\",\"lastname\":\"Lee\",\"class_id\":" + classId + "}");
            uint game = (uint)host.Call("POST", "/api/create_resource/", token, null, "{\"title\":\"Bees\",\"description\":\"Spell\",\"game_id\":15}")["resource_id"];
            int me = (int)host.Call("GET", "/api/users_info/", token)["id"];
            SettingsController settings = SettingsScreen(LogIn(host, "teacher1", "Secret1"));
            // Group 2 is shown the teacher view only.
            Assert.True(settings.Teacher.activeSelf);
            Assert.False(settings.Student.activeSelf || settings.Parent.activeSelf);

            settings.ShowClasses();
            Assert.True(Host.RunUntil(() => settings.MyAssignmentsGrid.GetComponentInChildren<ClassUI>() != null));
            ClassUI row = settings.MyAssignmentsGrid.GetComponentInChildren<ClassUI>();
            Assert.Equal("Room 4", row.Title);
            // The role view hides while the class list is shown.
            Assert.False(settings.Teacher.activeSelf);
            StandIn.Send(row.gameObject, "OnClick");
            Assert.True(settings.Class.gameObject.activeSelf);
            Assert.Equal("Kim Lee", settings.Class.KidsGrid.GetComponentInChildren<KidUI>().FullName);
            // The first Back closes the class view and the second returns from the list to the
            // teacher view.
            settings.Back();
            Assert.False(settings.Class.gameObject.activeSelf);
            settings.Back();
            Assert.True(settings.Teacher.activeSelf);
            Assert.False(settings.MyAssignmentsGrid.gameObject.activeSelf);

            // None yet: the empty state, then Back twice closes the screen.
            settings.ShowMyAssignments();
            Assert.True(Host.RunUntil(() => settings.NoAssignments.activeSelf));
            settings.Back();
            settings.Back();
            // Two Backs from the empty list close the whole screen, which is why it is switched on
            // again further down.
            Assert.False(settings.NoAssignments.activeSelf || settings.gameObject.activeSelf);

            // This assigns the Bees game to the teacher's own id, so it appears in the teacher's
            // own assignments list.
            host.Call("POST", "/api/assignment/", token, null, "{\"resource_id\":" + game + ",\"user_ids\":\"" + me + "\",\"message\":\"Go\",\"date\":\"Jan/5/2030\"}");
            settings.gameObject.SetActive(true);
            settings.ShowMyAssignments();
            Assert.True(Host.RunUntil(() => settings.MyAssignmentsGrid.GetComponentInChildren<assignment>() != null));
            // One more frame runs, and the grid must still hold a single row, with no duplicate
            // added by a later answer.
            StandIn.Frame();
            Assert.Equal(1, settings.MyAssignmentsGrid.transform.childCount);
            Assert.Equal("Bees", settings.MyAssignmentsGrid.GetComponentInChildren<UILabel>().text);
            Assert.False(settings.NoAssignments.activeSelf);
            StandIn.Send(settings.MyAssignmentsGrid.GetComponentInChildren<assignment>().gameObject, "OnClick");
            // Clicking the row stores the resource id as the game to play and loads the Game
            // scene.
            Assert.Equal(game, Globals.GetGameID());
            Assert.Equal("Game", Host.Scene);
        }
    }

    [Fact]
    public void GreetingShowsFirstNameAndAvatarAndMuteFlipsTheSound()
    {
        using (Host host = new Host())
        {
            // A 5 by 5 PNG is base64-encoded and URL-escaped to serve as the avatar field of a
            // form-encoded sign-up.
            string icon = Uri.EscapeDataString(Convert.ToBase64String(new Texture2D(5, 5).EncodeToPNG()));
            host.Call("POST", "/api/users_register/", null, "username=ann&password=pw&email=ann@example.com&firstname=Ann&lastname=Lee&group_id=3&base64_icon=" + icon);
            Transform root = LogIn(host, "ann", "pw");
            UserProfileImage profile = Host.Make<UserProfileImage>("Profile", root);
            // The greeting is set at once; the avatar arrives later, so the test waits for the
            // image.
            Assert.Equal("Hi, Ann!", profile.Hello);
            Assert.True(Host.RunUntil(() => profile.Image != null));
            // The width must match the 5 by 5 icon sent at sign-up.
            Assert.Equal(5, profile.Image.texture.width);

            List<bool> heard = new List<bool>();
            Action<bool> listener = on => heard.Add(on);
            // The static event is unhooked in finally, so this listener cannot outlive the test.
            GameEvents.OnSoundChanged += listener;
            try
            {
                GameObject mute = Host.Child(root, "Mute", false);
                UI2DSprite shown = mute.AddComponent<UI2DSprite>();
                Sprite on = Image(2), off = Image(3);
                MuteAudio audio = mute.AddComponent<MuteAudio>();
                audio.AudioOn = on;
                audio.AudioOff = off;
                mute.SetActive(true);
                // One frame lets the mute show its state before any click.
                StandIn.Frame();
                Assert.Same(on, shown.sprite2D);
                StandIn.Send(mute, "OnClick");
                Assert.Same(off, shown.sprite2D);
                Assert.Equal(0, PlayerPrefs.GetInt("AudioOn"));
                StandIn.Send(mute, "OnClick");
                Assert.Same(on, shown.sprite2D);
                Assert.Equal(1, PlayerPrefs.GetInt("AudioOn"));
                // Three calls for two clicks: a true raised while the mute was set up and its
                // frame ran, then false and true from the clicks.
                Assert.Equal(new[] { true, false, true }, heard);
            }
            finally
            {
                GameEvents.OnSoundChanged -= listener;
            }
        }
    }
}
