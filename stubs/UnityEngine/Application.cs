// Stand-in for UnityEngine.Application, Debug, Screen and SystemLanguage.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // $PERSISTENT_DATA_PATH, else ~/.local/share/dungeon-game; created if missing.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "dungeon-game");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        // The assets/ folder: $ASSETS_PATH, else the first "assets" folder found walking up from the
        // program's folder, then from the current directory.
        public static string dataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("ASSETS_PATH");
                if (!string.IsNullOrEmpty(p)) return Path.GetFullPath(p);
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "assets"))) return Path.Combine(d.FullName, "assets");
                return Path.Combine(Directory.GetCurrentDirectory(), "assets");
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The start runs on a desktop.
        public static bool isMobilePlatform => false;

        // From the current UI culture; Unknown when it names no Unity language.
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && !Equals(c.Parent, CultureInfo.InvariantCulture) && !Equals(c, CultureInfo.InvariantCulture)) c = c.Parent;
                var n = c.EnglishName.Replace("(", "").Replace(")", "").Replace(" ", "");
                return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }

        // Sends OnApplicationQuit to every behaviour, then sets Engine.QuitRequested.
        public static void Quit() => Engine.Quit();

        /// <summary>
        /// This only prints the URL and opens nothing, unlike Unity, which hands it to the system
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// This is a fixed value, unlike Unity, which reports the display's real dpi, or 0 when it
        /// is unknown.
        /// </summary>
        public static float dpi => 96f;
        /// <summary>
        /// The fullscreen argument is ignored and no window changes; only the reported width and
        /// height are set.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
}
