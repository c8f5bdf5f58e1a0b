// Platform API stand-in: the endpoints. o/token/ and api/... answer from what was posted before and from the seed
// data, with the JSON keys the two clients read (SybeNex.Models, QuaviRex webAPITypes, MiniJSON readers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlatformServer
{
    public partial class Server
    {
        // Status codes of a game (GameItemController.ApplyStatus, GameReviewController): 1 draft, 2 waiting for its
        // approver, 3 and 4 published, 5 declined, 6 approved/published. Others see published games only.
        static readonly int[] PublishedStatus = { 3, 4, 6 };

        object Dispatch(Call call, ref int status)
        {
            string[] p = call.Path;
            if (p.Length >= 2 && p[0] == "o" && p[1] == "token")
                return TokenGrant(call, ref status);
            if (p.Length < 2 || p[0] != "api")
                throw Fail(404, "Not found.");
            string name = p[1];
            string arg = p.Length > 2 ? p[2] : "";
            bool get = call.Method == "GET";
            if (name == "users_groups")
                return Localized(store.Groups.Select(g => new Named { Id = g.Id, Name = g.Name, NameEs = g.NameEs }), call);
            if (name == "users_register")
                return Register(call, ref status);
            if (name == "forgot_password")
                return ForgotPassword(call, ref status);
            call.User = Authenticate(call);
            switch (name)
            {
                case "users_info": return UserInfo(call.User, call);
                case "token_for_auth_user": return TokenReply(store.IssueToken(call.User, TokenLifetimeSeconds, null));
                case "edit_user_profile": return EditProfile(call);
                case "students_register": return AddStudent(call, ref status);
                case "students": return Obj("students", store.Users.Where(u => u.ParentId == call.User.Id).Select(u => Kid(u, call)).ToList());
                case "edit_student_profile": return EditStudent(call);
                case "classes": return get ? ClassList(call) : AddClass(call, ref status);
                case "classestypes": return Localized(store.ClassTypes, call);
                case "grades": return Localized(store.Grades, call);
                case "benchmarks": return Localized(store.Benchmarks, call);
                case "benchmarks_levels":
                    return store.Levels.Select(l => Obj("id", l.Id, "name", Store.Name(l, call.Spanish),
                        "benchmark_name", Store.Name(Store.Find(store.Benchmarks, l.RefId), call.Spanish), "order", l.Order)).ToList();
                case "grades_subjects": return GradeSubjects(call);
                case "graphics_bank_categories": return Localized(store.Categories, call);
                case "graphics_bank": return SearchBank(call);
                case "games": return get ? (object)store.Apps.Select(a => Obj("id", a.Id, "name", a.Name)).ToList() : SearchGames(call);
                case "resources_info": return ResourceInfo(GameArg(arg), call);
                case "create_resource": return CreateGame(call, ref status);
                case "edit_resource": return EditGame(OwnGame(arg, call), call);
                case "delete_resource": return DeleteGame(OwnGame(arg, call));
                case "create_question": return SaveQuestion(OwnGame(arg, call), null, call, ref status);
                case "edit_question": return EditQuestion(arg, call, false);
                case "delete_question": return EditQuestion(arg, call, true);
                case "change_status_resource": return ChangeStatus(GameArg(arg), call);
                case "get_approval_users": return Approvers(call.User);
                case "approval": return SendForApproval(call);
                case "search_approval":
                    return Obj("Resources", store.Games.Where(g => g.ApproverId == call.User.Id && g.Status == 2).OrderByDescending(g => g.Id).Select(g => Card(g, call)).ToList());
                case "assignment": return get ? AssignmentList(call) : Assign(call, ref status);
                case "complete_assignment": return CompleteAssignment(call);
                case "reflections": return get ? Reflections(GameArg(arg), call) : AddReflection(GameArg(arg), call, ref status);
                case "hifive": return HiFive(GameArg(arg), call.User);
                case "scores": return get ? Scores(GameArg(arg)) : PostScore(GameArg(arg), call, ref status);
            }
            throw Fail(404, "Not found.");
        }

        #region Accounts

        object TokenGrant(Call call, ref int status)
        {
            string id = "", secret = "", auth = call.Authorization.Trim();
            if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string[] pair = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())).Split(new[] { ':' }, 2);
                id = pair[0];
                secret = pair.Length > 1 ? pair[1] : "";
            }
            if (id != store.ClientId || secret != store.ClientSecret)
                throw new ApiError(401, Obj("error", "invalid_client"));
            string grant = call.S("grant_type");
            if (grant == "password")
            {
                User user = store.Users.FirstOrDefault(u => u.Username == call.S("username") && u.Password == call.S("password"));
                if (user == null)
                    throw new ApiError(400, Obj("error", "invalid_grant"));
                user.LastLogin = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                return TokenReply(store.IssueToken(user, TokenLifetimeSeconds, null));
            }
            // Else the refresh_token grant. The refresh token stays valid (no rotation): both clients may keep a copy of it.
            Token old = store.Tokens.LastOrDefault(t => t.Refresh == call.S("refresh_token") && call.Has("refresh_token"));
            if (old == null)
                throw new ApiError(400, Obj("error", "invalid_grant"));
            return TokenReply(store.IssueToken(store.UserById(old.UserId), TokenLifetimeSeconds, old.Refresh));
        }

        object TokenReply(Token t)
        {
            return Obj("access_token", t.Access, "refresh_token", t.Refresh, "expires_in", TokenLifetimeSeconds, "token_type", "Bearer", "scope", "read write");
        }

        object UserInfo(User u, Call call)
        {
            return Obj("id", u.Id, "first_name", u.FirstName, "last_name", u.LastName, "email", u.Email,
                "avatar", call.Abs(u.Avatar), "group", store.GroupCode(u), "group_id", u.GroupId, "last_login", u.LastLogin);
        }

        void CheckFree(string username, string email, User self)
        {
            if (!string.IsNullOrEmpty(username) && store.Users.Any(u => u != self && string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase)))
                throw Fail(400, "username: This field already exists");
            if (!string.IsNullOrEmpty(email) && store.Users.Any(u => u != self && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
                throw Fail(400, "email: This field already exists");
        }

        static void Require(Call call, params string[] keys)
        {
            foreach (string key in keys)
            {
                if (!call.Has(key))
                    throw Fail(400, key + ": This field is required.");
            }
        }

        object Register(Call call, ref int status)
        {
            Require(call, "username", "password", "email", "firstname", "lastname", "group_id");
            CheckFree(call.S("username"), call.S("email"), null);
            if (!store.Groups.Any(g => g.Id == call.I("group_id", 0)))
                throw Fail(400, "group_id: Invalid group.");
            User user = new User
            {
                Id = store.NewId(), Username = call.S("username"), Password = call.S("password"), Email = call.S("email"),
                FirstName = call.S("firstname"), LastName = call.S("lastname"), GroupId = call.I("group_id", 0)
            };
            user.Avatar = store.SaveMedia(call.S("base64_icon"), "avatar") ?? "";
            store.Users.Add(user);
            status = 201;
            return Obj();
        }

        object ForgotPassword(Call call, ref int status)
        {
            User user = store.Users.FirstOrDefault(u => u.Username == call.S("username"));
            if (user == null || !call.Has("email") || !string.Equals(user.Email, call.S("email"), StringComparison.OrdinalIgnoreCase))
                throw new ApiError(400, Obj("status", "Bad Request"));
            return Obj();
        }

        object EditProfile(Call call)
        {
            User me = call.User;
            CheckFree(call.S("username"), call.S("email"), me);
            string avatar = store.SaveMedia(call.S("base64_icon"), "avatar");
            if (call.Has("username"))
                me.Username = call.S("username");
            if (call.Has("email"))
                me.Email = call.S("email");
            if (call.Has("password"))
                me.Password = call.S("password");
            if (call.Has("firstname"))
                me.FirstName = call.S("firstname");
            if (call.Has("lastname"))
                me.LastName = call.S("lastname");
            me.Avatar = avatar ?? me.Avatar;
            return Obj("avatar_url", call.Abs(me.Avatar));
        }

        #endregion

        #region Kids and classes

        object Kid(User u, Call call)
        {
            return Obj("id", u.Id, "username", u.Username, "firstname", u.FirstName, "lastname", u.LastName, "avatar", call.Abs(u.Avatar),
                "track", u.Track, "grade", Obj("id", u.GradeId, "name", Store.Name(Store.Find(store.Grades, u.GradeId), call.Spanish)));
        }

        ClassRoom OwnClass(Call call)
        {
            ClassRoom room = store.Classes.FirstOrDefault(c => c.Id == call.I("class_id", -1));
            if (room == null || room.OwnerId != call.User.Id)
                throw Fail(404, "Class not found.");
            return room;
        }

        void ReadStudent(User kid, Call call)
        {
            if (call.Has("firstname"))
                kid.FirstName = call.S("firstname");
            if (call.Has("lastname"))
                kid.LastName = call.S("lastname");
            kid.GradeId = call.I("grade_id", kid.GradeId);
            kid.Track = call.I("learning_track_id", kid.Track);
        }

        // A student joins the class of class_id, or else becomes the caller's kid.
        object AddStudent(Call call, ref int status)
        {
            Require(call, "username", "password", "firstname", "lastname");
            CheckFree(call.S("username"), null, null);
            ClassRoom room = call.Has("class_id") ? OwnClass(call) : null;
            User kid = new User { Id = store.NewId(), Username = call.S("username"), Password = call.S("password"), GroupId = call.I("group_id", 5) };
            ReadStudent(kid, call);
            if (room != null)
                room.Students.Add(kid.Id);
            else
                kid.ParentId = call.User.Id;
            store.Users.Add(kid);
            status = 201;
            return Obj("message", "Student registered successfully", "id", kid.Id);
        }

        object EditStudent(Call call)
        {
            User kid = store.UserById(call.I("student_id", -1));
            if (kid == null || kid.Id == call.User.Id || !store.Manages(call.User, kid))
                throw Fail(404, "Student not found.");
            CheckFree(call.S("username"), null, kid);
            if (call.Has("username"))
                kid.Username = call.S("username");
            ReadStudent(kid, call);
            if (call.Has("class_id"))
            {
                ClassRoom room = OwnClass(call);
                if (!room.Students.Contains(kid.Id))
                    room.Students.Add(kid.Id);
            }
            return Obj("error", "None");
        }

        object ClassList(Call call)
        {
            IEnumerable<ClassRoom> mine = store.Classes.Where(c => c.OwnerId == call.User.Id || c.Students.Contains(call.User.Id));
            return Obj("classes", mine.Select(c => Obj("id", c.Id, "name", c.Name, "class_type_id", c.TypeId,
                "students", c.Students.Select(id => Kid(store.UserById(id), call)).ToList())).ToList());
        }

        object AddClass(Call call, ref int status)
        {
            Require(call, "class_name");
            ClassRoom room = new ClassRoom { Id = store.NewId(), OwnerId = call.User.Id, Name = call.S("class_name").Trim(), TypeId = call.I("class_type_id", 0) };
            store.Classes.Add(room);
            status = 201;
            return Obj("id", room.Id);
        }

        object Approvers(User me)
        {
            List<object> teachers = store.Classes.Where(c => c.Students.Contains(me.Id)).Select(c => c.OwnerId).Distinct()
                .Select(id => store.UserById(id)).Where(u => u != null).Select(u => Approver(u)).ToList();
            User parent = store.UserById(me.ParentId);
            List<object> parents = parent == null ? new List<object>() : new List<object> { Approver(parent) };
            return Obj("Teachers", teachers, "Parents", parents);
        }

        object Approver(User u)
        {
            return Obj("id", u.Id, "username", u.Username);
        }

        #endregion

        #region Reference lists

        static List<object> Localized(IEnumerable<Named> rows, Call call)
        {
            return rows.Select(n => (object)Obj("id", n.Id, "name", Store.Name(n, call.Spanish))).ToList();
        }

        // One row per grade and subject; the row id is the grade's position times 100 plus the subject id.
        object GradeSubjects(Call call)
        {
            List<object> rows = new List<object>();
            for (int i = 0; i < store.Grades.Count; i++)
            {
                foreach (Named s in store.Subjects)
                {
                    rows.Add(Obj("id", (i + 1) * 100 + s.Id, "grade_id", store.Grades[i].Id, "grade_name", Store.Name(store.Grades[i], call.Spanish),
                        "subject_id", s.Id, "subject_name", Store.Name(s, call.Spanish)));
                }
            }
            return rows;
        }

        object SearchBank(Call call)
        {
            string keyword = call.S("keyword").Trim();
            int category = call.I("category_id", 0);
            IEnumerable<Named> hits = store.BankImages.Where(n => (category == 0 || n.RefId == category)
                && (keyword.Length == 0 || n.Name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0 || n.NameEs.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0));
            return Obj("Graphics", hits.Select(n => Obj("id", n.Id, "name", Store.Name(n, call.Spanish), "image", call.Abs("/media/bank_" + n.Id + ".png"))).ToList());
        }

        #endregion

        #region Games

        Game GameArg(string arg)
        {
            int id;
            Game game = int.TryParse(arg, out id) ? store.GameById(id) : null;
            if (game == null)
                throw Fail(404, "Not found.");
            return game;
        }

        Game OwnGame(string arg, Call call)
        {
            Game game = GameArg(arg);
            if (game.CreatorId != call.User.Id)
                throw Fail(403, "Only the creator may change this game.");
            return game;
        }

        Assignment OpenAssignment(Game g, User u)
        {
            return store.Assignments.LastOrDefault(a => a.GameId == g.Id && a.UserId == u.Id && !a.Completed);
        }

        // A game card of the game list (SybeNex.Models.SearchGameData). user_hifive and assigned are JSON booleans: the
        // MiniJSON reader (GameItemController's (bool) cast) needs a boolean, and SearchGameData reads them as strings compared
        // with "true", which is the JSON text JsonUtility keeps for a scalar read into a string. status and language are
        // numbers for the same reason; grade and subject are objects whose id is read.
        object Card(Game g, Call call, Assignment a = null)
        {
            a = a ?? OpenAssignment(g, call.User);
            User creator = store.UserById(g.CreatorId);
            User assigner = a == null ? null : store.UserById(a.AssignedBy);
            return Obj("id", g.Id, "title", g.Title, "description", g.Description, "language", g.LanguageId, "status", g.Status,
                "resource_image", call.Abs(g.Icon), "hifive_count", g.HiFives.Count, "user_hifive", g.HiFives.Contains(call.User.Id),
                "total_comments", g.Reflections.Count, "views", g.Viewers.Count,
                "user", g.CreatorId, "creator_username", creator == null ? "" : creator.Username, "creator_role", store.GroupCode(creator),
                "creator_avatar", creator == null ? "" : call.Abs(creator.Avatar), "assigned", a != null, "is_assigned", a != null,
                "assigned_by", assigner == null ? "" : assigner.Username, "due_date", a == null ? "" : a.DueDate, "message", a == null ? "" : a.Message,
                "grade", Obj("id", g.GradeId), "subject", Obj("id", g.SubjectId));
        }

        object SearchGames(Call call)
        {
            bool mine = call.S("my_games").Equals("true", StringComparison.OrdinalIgnoreCase);
            int grade = call.I("gid", 0), language = call.I("lid", 0);
            string[] words = call.S("keywords").Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Named app = store.Apps.FirstOrDefault(x => call.Has("app_name") && string.Equals(x.Name, call.S("app_name"), StringComparison.OrdinalIgnoreCase));
            IEnumerable<Game> hits = store.Games.Where(g => (mine ? g.CreatorId == call.User.Id : PublishedStatus.Contains(g.Status))
                && (grade == 0 || g.GradeId == grade) && (language == 0 || g.LanguageId == language) && (app == null || g.AppId == app.Id)
                && words.All(w => g.Title.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0 || g.Description.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
            return Obj("Games", hits.OrderByDescending(g => g.Id).Select(g => Card(g, call)).ToList());
        }

        // resources_info: GameData / QuaviRex.ResourceInfo, the MiniJSON readers of hifive_count and user_hifive (a JSON
        // boolean, as in Card). Questions carry their answers and media URLs; every string of QuaviRex.Questions/Answers is
        // given, as their ToString (logged on load) fails on a null.
        object ResourceInfo(Game g, Call call)
        {
            if (g.CreatorId != call.User.Id)
                g.Viewers.Add(call.User.Id);
            return Obj("description", g.Description, "status", g.Status, "resource_image", call.Abs(g.Icon), "sound", call.Abs(g.Sound),
                "hifive_count", g.HiFives.Count, "user_hifive", g.HiFives.Contains(call.User.Id), "total_comments", g.Reflections.Count,
                "questions", g.Questions.OrderBy(q => q.Order).ThenBy(q => q.Id).Select(q => Obj("id", q.Id, "order", q.Order,
                "title", q.Title, "description", q.Description, "type", q.Type, "difficulty_level", q.Difficulty, "incorrect_message", q.IncorrectMessage,
                "question_image", call.Abs(q.Image), "question_sound", call.Abs(q.Sound),
                // is_correct: a JSON boolean (QuaviRex.Answers reads bool; SybeNex AnswerData compares its string with "true").
                // Answers have no media of their own.
                "answer", q.Answers.Select(x => Obj("text", x.Text, "is_correct", x.IsCorrect, "icon", "", "sound", "")).ToList())).ToList());
        }

        void ReadGame(Game g, Call call)
        {
            string icon = store.SaveMedia(call.S("base64_icon"), "icon"), sound = store.SaveMedia(call.S("base64_audio"), "audio");
            g.Title = call.S("title").Trim();
            g.Description = call.S("description").Trim();
            g.GradeId = call.I("grade_id", g.GradeId);
            g.SubjectId = call.I("subject_id", g.SubjectId);
            g.LanguageId = call.I("language_id", g.LanguageId);
            g.Icon = icon ?? g.Icon;
            g.Sound = sound ?? g.Sound;
        }

        object CreateGame(Call call, ref int status)
        {
            Require(call, "title", "description");
            Game g = new Game { Id = store.NewId(), CreatorId = call.User.Id, TypeId = call.I("type_id", 0), AppId = call.I("game_id", 0) };
            ReadGame(g, call);
            store.Games.Add(g);
            status = 201;
            return Obj("Error", "None", "resource_id", g.Id);
        }

        object EditGame(Game g, Call call)
        {
            Require(call, "title", "description");
            ReadGame(g, call);
            return Obj("Error", "None", "resource_id", g.Id);
        }

        object DeleteGame(Game g)
        {
            store.Games.Remove(g);
            store.Assignments.RemoveAll(a => a.GameId == g.Id);
            return Obj("Error", "None");
        }

        object SaveQuestion(Game g, Question q, Call call, ref int status)
        {
            if (!call.Has("description") && !call.Has("title"))
                throw Fail(400, "description: This field is required.");
            string image = store.SaveMedia(call.S("base64_icon"), "image"), sound = store.SaveMedia(call.S("base64_audio"), "audio");
            bool isNew = q == null;
            if (isNew)
                q = new Question { Id = store.NewId() };
            q.Title = call.S("title");
            q.Description = call.Has("description") ? call.S("description") : q.Title;
            q.Type = call.S("question_type");
            q.Difficulty = call.S("difficulty_level");
            q.Order = call.I("order", g.Questions.Count + 1);
            q.IncorrectMessage = call.S("incorrect_answer_message");
            q.Image = image ?? q.Image;
            q.Sound = sound ?? q.Sound;
            q.Answers.Clear();
            foreach (string text in call.Texts("correct_answers"))
                q.Answers.Add(new Answer { Text = text, IsCorrect = true });
            foreach (string text in call.Texts("incorrect_answers"))
                q.Answers.Add(new Answer { Text = text, IsCorrect = false });
            if (isNew)
            {
                g.Questions.Add(q);
                status = 201;
            }
            return Obj("Error", "None");
        }

        object EditQuestion(string arg, Call call, bool delete)
        {
            int id;
            int.TryParse(arg, out id);
            Game g = store.Games.FirstOrDefault(x => x.Questions.Any(q => q.Id == id));
            if (g == null)
                throw Fail(404, "Not found.");
            if (g.CreatorId != call.User.Id)
                throw Fail(403, "Only the creator may change this game.");
            Question question = g.Questions.First(q => q.Id == id);
            if (delete)
            {
                g.Questions.Remove(question);
                return Obj("Error", "None");
            }
            int status = 200;
            return SaveQuestion(g, question, call, ref status);
        }

        // The creator publishes (6) or withdraws; the approver accepts (6) or declines (5). A student's own game goes
        // through approval instead.
        object ChangeStatus(Game g, Call call)
        {
            int next = call.I("status_id", 0);
            if (next < 1 || next > 6)
                throw Fail(400, "status_id: Invalid status.");
            bool creator = g.CreatorId == call.User.Id, approver = g.ApproverId == call.User.Id;
            if (!creator && !approver)
                throw Fail(403, "Only the creator or the approver may change the status.");
            if (creator && !approver && store.GroupCode(call.User) == "student" && (next == 5 || next == 6))
                throw Fail(403, "A student's game needs an approver.");
            g.Status = next;
            return Obj();
        }

        object SendForApproval(Call call)
        {
            Game g = OwnGame(call.S("resource_id"), call);
            User approver = store.UserById(call.I("user_id", -1));
            if (approver == null || approver.Id == call.User.Id)
                throw Fail(400, "user_id: Invalid approver.");
            g.ApproverId = approver.Id;
            g.Status = 2;
            return Obj();
        }

        object HiFive(Game g, User me)
        {
            if (!g.HiFives.Remove(me.Id))
                g.HiFives.Add(me.Id);
            return Obj();
        }

        // reflections GET: RateController reads resource.comments (MiniJSON) and the typed CommentsData reads a top-level
        // list of strings, so both are given: newest first.
        object Reflections(Game g, Call call)
        {
            List<Reflection> list = g.Reflections.AsEnumerable().Reverse().ToList();
            return Obj("comments", list.Select(r => r.Text).ToList(), "resource", Obj("comments", list.Select(r => ReflectionRow(r, call)).ToList()));
        }

        object ReflectionRow(Reflection r, Call call)
        {
            User u = store.UserById(r.UserId);
            return Obj("username", u == null ? "" : u.Username, "image", u == null ? "" : call.Abs(u.Avatar), "comment", r.Text);
        }

        object AddReflection(Game g, Call call, ref int status)
        {
            Require(call, "reflection");
            g.Reflections.Add(new Reflection { UserId = call.User.Id, Text = call.S("reflection") });
            status = 201;
            return Obj();
        }

        // The ten best scores, one per player, lowest first: the hangman leaderboard lists them in reverse and
        // QuaviRex.UIController sorts them itself.
        object Scores(Game g)
        {
            List<object> top = g.BestScores.OrderByDescending(s => s.Value).Take(10).Reverse()
                .Select(s => (object)Obj("user", store.UserById(s.Key) == null ? "" : store.UserById(s.Key).Username, "score", s.Value)).ToList();
            return Obj("result", "success", "scores", top);
        }

        object PostScore(Game g, Call call, ref int status)
        {
            Require(call, "score");
            int score = call.I("score", int.MinValue);
            if (score == int.MinValue)
                throw Fail(400, "score: A number is required.");
            int best;
            if (!g.BestScores.TryGetValue(call.User.Id, out best) || score > best)
                g.BestScores[call.User.Id] = score;
            status = 201;
            return Scores(g);
        }

        #endregion

        #region Assignments

        object Assign(Call call, ref int status)
        {
            Game g = GameArg(call.S("resource_id"));
            List<User> users = new List<User>();
            foreach (string part in call.S("user_ids").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                User u = int.TryParse(part.Trim(), out id) ? store.UserById(id) : null;
                if (u == null || !store.Manages(call.User, u))
                    throw Fail(403, "user_ids: " + part.Trim() + " is not one of your students.");
                if (!users.Contains(u))
                    users.Add(u);
            }
            if (users.Count == 0)
                throw Fail(400, "user_ids: This field is required.");
            List<User> fresh = users.Where(u => OpenAssignment(g, u) == null).ToList();
            if (fresh.Count == 0)
                throw Fail(400, "This game has already been assigned to these users.");
            foreach (User u in fresh)
            {
                store.Assignments.Add(new Assignment { GameId = g.Id, UserId = u.Id, AssignedBy = call.User.Id,
                    Message = call.S("message"), DueDate = call.S("date") });
            }
            status = 201;
            return Obj("Error", "None");
        }

        // The caller's open assignments; ?game_id= filters by app id, ?type_id= by the game's type.
        object AssignmentList(Call call)
        {
            int app = call.I("game_id", 0), type = call.I("type_id", 0);
            List<object> list = new List<object>();
            foreach (Assignment a in store.Assignments.Where(x => x.UserId == call.User.Id && !x.Completed).Reverse())
            {
                Game g = store.GameById(a.GameId);
                if (g != null && (app == 0 || g.AppId == app) && (type == 0 || g.TypeId == type))
                    list.Add(Card(g, call, a));
            }
            return Obj("Assignments", list);
        }

        object CompleteAssignment(Call call)
        {
            int id = call.I("resource_id", -1);
            foreach (Assignment a in store.Assignments.Where(x => x.GameId == id && x.UserId == call.User.Id && !x.Completed))
                a.Completed = true;
            return Obj();
        }

        #endregion
    }
}
