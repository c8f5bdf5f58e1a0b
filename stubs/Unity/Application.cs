// Stand-in for UnityEngine.Application: plain values the host can set, the data folder (UNITY_DATA_PATH or
// <temp>/unity-standin-data), and CaptureScreenshot writing a blank white PNG of the screen's size.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string url = "";
        static SystemLanguage language = SystemLanguage.English;

        public static string absoluteURL { get { return url; } set { url = value ?? ""; } }
        public static SystemLanguage systemLanguage { get { return language; } set { language = value; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void CaptureScreenshot(string filename)
        {
            if (Path.DirectorySeparatorChar == '/')
                filename = filename.Replace('\\', '/');
            string path = Path.Combine(persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Png.Blank(Screen.width, Screen.height));
        }
    }
}
