// Platform API stand-in: the data it holds in memory (users, tokens, classes, games with questions, high fives,
// reflections, scores, assignments, uploaded media) and the reference data read from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace PlatformServer
{
    public class User
    {
        public int Id, GroupId, ParentId, GradeId, Track;
        public string Username, Password, Email = "", FirstName = "", LastName = "", Avatar = "", LastLogin = "";
    }

    public class Group
    {
        public int Id;
        public string Code, Name, NameEs;
    }

    // One row of seed reference data: grades, subjects, class types, benchmarks (and levels), categories, bank images, apps.
    public class Named
    {
        public int Id, RefId, Order, Width, Height;
        public string Name, NameEs;
    }

    public class ClassRoom
    {
        public int Id, OwnerId, TypeId;
        public string Name;
        public List<int> Students = new List<int>();
    }

    public class Answer
    {
        public string Text;
        public bool IsCorrect;
    }

    public class Question
    {
        public int Id, Order;
        public string Title = "", Description = "", Type = "", Difficulty = "", IncorrectMessage = "", Image = "", Sound = "";
        public List<Answer> Answers = new List<Answer>();
    }

    public class Reflection
    {
        public int UserId;
        public string Text;
    }

    public class Game
    {
        public int Id, CreatorId, TypeId, AppId, LanguageId, GradeId, SubjectId, Status = 1, ApproverId;
        public string Title = "", Description = "", Icon = "", Sound = "";
        public List<Question> Questions = new List<Question>();
        public HashSet<int> HiFives = new HashSet<int>();
        public HashSet<int> Viewers = new HashSet<int>();
        public List<Reflection> Reflections = new List<Reflection>();
        public Dictionary<int, int> BestScores = new Dictionary<int, int>();
    }

    public class Assignment
    {
        public int GameId, UserId, AssignedBy;
        public string Message = "", DueDate = "";
        public bool Completed;
    }

    public class Token
    {
        public string Access, Refresh;
        public int UserId;
        public DateTime Expires;
    }

    public class Media
    {
        public byte[] Data;
        public string Type;
    }

    public class Store
    {
        public string ClientId, ClientSecret;
        public List<Group> Groups = new List<Group>();
        public List<Named> Grades, Subjects, ClassTypes, Benchmarks, Levels, Categories, BankImages, Apps;
        public List<User> Users = new List<User>();
        public List<Token> Tokens = new List<Token>();
        public List<ClassRoom> Classes = new List<ClassRoom>();
        public List<Game> Games = new List<Game>();
        public List<Assignment> Assignments = new List<Assignment>();
        public Dictionary<string, Media> MediaFiles = new Dictionary<string, Media>();
        int nextId = 1;

        public Store(string seedPath)
        {
            JsonElement root = JsonDocument.Parse(File.ReadAllText(seedPath)).RootElement;
            ClientId = Str(root, "client_id");
            ClientSecret = Str(root, "client_secret");
            foreach (JsonElement g in Rows(root, "users_groups"))
                Groups.Add(new Group { Id = Int(g, "id"), Code = Str(g, "code"), Name = Str(g, "name"), NameEs = Str(g, "name_es") });
            Grades = ReadNamed(root, "grades", null);
            Subjects = ReadNamed(root, "subjects", null);
            ClassTypes = ReadNamed(root, "class_types", null);
            Benchmarks = ReadNamed(root, "benchmarks", null);
            Levels = ReadNamed(root, "benchmarks_levels", "benchmark_id");
            Categories = ReadNamed(root, "graphics_bank_categories", null);
            BankImages = ReadNamed(root, "graphics_bank", "category_id");
            Apps = ReadNamed(root, "apps", null);
            foreach (Named image in BankImages)
                MediaFiles["bank_" + image.Id + ".png"] = new Media { Data = BlankPng(image.Width > 0 ? image.Width : 128, image.Height > 0 ? image.Height : 128), Type = "image/png" };
            foreach (JsonElement u in Rows(root, "users"))
            {
                Users.Add(new User
                {
                    Id = NewId(), Username = Str(u, "username"), Password = Str(u, "password"), Email = Str(u, "email"),
                    FirstName = Str(u, "first_name"), LastName = Str(u, "last_name"), GroupId = Int(u, "group_id"), GradeId = Int(u, "grade_id")
                });
            }
        }

        public int NewId()
        {
            return nextId++;
        }

        static IEnumerable<JsonElement> Rows(JsonElement root, string key)
        {
            JsonElement list;
            if (root.TryGetProperty(key, out list) && list.ValueKind == JsonValueKind.Array)
                return list.EnumerateArray().ToList();
            return new List<JsonElement>();
        }

        static List<Named> ReadNamed(JsonElement root, string key, string refKey)
        {
            List<Named> result = new List<Named>();
            foreach (JsonElement e in Rows(root, key))
            {
                result.Add(new Named
                {
                    Id = Int(e, "id"), Name = Str(e, "name"), NameEs = Str(e, "name_es"), RefId = refKey == null ? 0 : Int(e, refKey),
                    Order = Int(e, "order"), Width = Int(e, "width"), Height = Int(e, "height")
                });
            }
            return result;
        }

        static string Str(JsonElement e, string key)
        {
            JsonElement v;
            return e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        }

        static int Int(JsonElement e, string key)
        {
            JsonElement v;
            return e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        }

        public static string Name(Named n, bool es)
        {
            if (n == null)
                return "";
            return es && !string.IsNullOrEmpty(n.NameEs) ? n.NameEs : n.Name;
        }

        public static Named Find(List<Named> list, int id)
        {
            return list.FirstOrDefault(n => n.Id == id);
        }

        public User UserById(int id)
        {
            return Users.FirstOrDefault(u => u.Id == id);
        }

        public Group GroupOf(User u)
        {
            return Groups.FirstOrDefault(g => g.Id == u.GroupId);
        }

        public string GroupCode(User u)
        {
            Group g = u == null ? null : GroupOf(u);
            return g == null ? "" : g.Code;
        }

        public Game GameById(int id)
        {
            return Games.FirstOrDefault(g => g.Id == id);
        }

        // Whether `manager` may assign to, edit or see `student`: the student is the manager, their kid, or in one of their classes.
        public bool Manages(User manager, User student)
        {
            return manager.Id == student.Id || student.ParentId == manager.Id
                || Classes.Any(c => c.OwnerId == manager.Id && c.Students.Contains(student.Id));
        }

        public Token IssueToken(User user, int lifetimeSeconds, string refresh)
        {
            Token t = new Token
            {
                Access = Guid.NewGuid().ToString("N"), Refresh = refresh ?? Guid.NewGuid().ToString("N"),
                UserId = user.Id, Expires = DateTime.UtcNow.AddSeconds(lifetimeSeconds)
            };
            Tokens.Add(t);
            return t;
        }

        // Stores decoded upload bytes and answers their path under /media/, or null for an empty upload.
        public string SaveMedia(string base64, string prefix)
        {
            if (string.IsNullOrEmpty(base64))
                return null;
            // Base64Encoder joins the word "base64" to the data with no separator.
            if (base64.StartsWith("base64"))
                base64 = base64.Substring(6);
            byte[] data = Convert.FromBase64String(base64.Trim());
            string head = Encoding.ASCII.GetString(data, 0, Math.Min(12, data.Length));
            string ext = data.Length > 8 && data[0] == 0x89 && head.Substring(1, 3) == "PNG" ? ".png" : head.StartsWith("RIFF") && head.EndsWith("WAVE") ? ".wav" : ".bin";
            string type = ext == ".png" ? "image/png" : ext == ".wav" ? "audio/wav" : "application/octet-stream";
            string name = prefix + "_" + NewId() + ext;
            MediaFiles[name] = new Media { Data = data, Type = type };
            return "/media/" + name;
        }

        // A blank (white) PNG of the given size, for the graphics bank's seed images.
        public static byte[] BlankPng(int width, int height) { return Png.Blank(width, height); }
    }
}
