// Stand-in for UnityEngine's Application, SystemLanguage and SystemInfo (settings from environment variables).
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Arabic = 1,
        Chinese = 6,
        Dutch = 9,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Turkish = 37,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public static class Application
    {
        /// <summary>
        /// Always true here, whereas Unity reports false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string absoluteURL => "";
        public static string dataPath => AppContext.BaseDirectory;
        public static int targetFrameRate { get; set; } = -1;

        // GAME_DATA_DIR, else a folder under the user's home; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    dir = Path.Combine(home, ".local", "share", "game-data");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // GAME_SYSTEM_LANGUAGE (an enum name), default English.
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), true, out SystemLanguage lang)
                ? lang
                : SystemLanguage.English;

        internal static void Reset()
        {
            targetFrameRate = -1;
        }

        public static void Quit()
        {
            Host.RequestQuit();
        }

        /// <summary>
        /// Only logs the URL, whereas Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Headless";
        public static bool supportsAccelerometer => false;
    }
}
