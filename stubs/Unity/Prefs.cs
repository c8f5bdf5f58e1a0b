// Stand-in for UnityEngine.PlayerPrefs: one JSON file, PlayerPrefs.json, under Application.persistentDataPath,
// written on every change and read lazily, so stored values survive a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    string path = FilePath;
                    values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), ReadSettings) : null;
                    if (values == null)
                        values = new Dictionary<string, object>();
                }
                return values;
            }
        }

        internal static void StandInReload()
        {
            lock (gate)
            {
                values = null;
            }
        }

        static void Store(string key, object value)
        {
            lock (gate)
            {
                if (value == null)
                    Values.Remove(key);
                else
                    Values[key] = value;
                // Writes the whole file on every change, whereas Unity keeps changes in memory
                // until PlayerPrefs.Save or a normal quit writes them.
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        static object Read(string key)
        {
            lock (gate)
            {
                object value;
                return Values.TryGetValue(key, out value) ? value : null;
            }
        }

        public static bool HasKey(string key) { return Read(key) != null; }
        /// <summary>
        /// Internal here, whereas Unity's PlayerPrefs.DeleteKey is public.
        /// </summary>
        internal static void DeleteKey(string key) { Store(key, null); }
        public static void SetInt(string key, int value) { Store(key, (long)value); }
        public static void SetString(string key, string value) { Store(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static string GetString(string key) { return GetString(key, ""); }

        public static int GetInt(string key, int defaultValue)
        {
            object value = Read(key);
            return value is long ? (int)(long)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            string value = Read(key) as string;
            return value ?? defaultValue;
        }
    }
}
