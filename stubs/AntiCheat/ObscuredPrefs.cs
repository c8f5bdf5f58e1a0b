// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs (CodeStage): plain PlayerPrefs, nothing obscured.
// A uint is stored as the int with the same bits, so SetInt/GetUInt and SetUInt/GetInt read each other's keys.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static uint GetUInt(string key)
        {
            return unchecked((uint)PlayerPrefs.GetInt(key));
        }

        public static void SetUInt(string key, uint value)
        {
            PlayerPrefs.SetInt(key, unchecked((int)value));
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
