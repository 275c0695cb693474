// Stand-in for Unity's Application, Screen, Cursor, QualitySettings, Debug and Graphics: a headless version for the game's scripts.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public static class Application
    {
        private static string _dataFolder;

        internal static void Reset()
        {
            targetFrameRate = -1;
        }

        internal static void SetDataFolder(string path)
        {
            if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
            }
            _dataFolder = Path.GetFullPath(path);
        }

        internal static string DataFolder
        {
            get
            {
                if (_dataFolder == null) SetDataFolder(null);
                Directory.CreateDirectory(_dataFolder);
                return _dataFolder;
            }
        }

        /// <summary>
        /// A folder from SetDataFolder, the GAME_DATA_DIR variable or ~/.local/share/game-data,
        /// created on each read, rather than Unity's per-platform path.
        /// </summary>
        public static string persistentDataPath => DataFolder;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always Android in this stub, whatever the host.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only sets a flag here; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => Runtime.QuitRequested = true;

        /// <summary>
        /// Prints the URL instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL " + url);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        private static int _width;
        private static int _height;
        private static bool _fullScreen;

        static Screen()
        {
            Reset();
        }

        internal static void Reset()
        {
            _width = 1920;
            _height = 1080;
            _fullScreen = true;
        }

        public static int width => _width;
        public static int height => _height;

        public static bool fullScreen
        {
            get => _fullScreen;
            set => _fullScreen = value;
        }

        public static Resolution currentResolution => new Resolution { width = _width, height = _height, refreshRate = 60 };

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
            _fullScreen = fullscreen;
        }

    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {

        public static string[] names => new[] { "Low", "Medium", "High" };
        /// <summary>
        /// Always the last name, High, in this stub.
        /// </summary>
        public static int GetQualityLevel() => names.Length - 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(null, message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            string where = "";
            if (exception.StackTrace != null)
            {
                // Only the first stack frame is printed, where Unity logs the whole trace.
                string first = exception.StackTrace.Split('\n')[0].Trim();
                where = " (" + first + ")";
            }
            Write("Error: ", exception.GetType().FullName + ": " + exception.Message + where);
        }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            // Line breaks become spaces, one stdout line per message; Unity keeps them.
            text = text.Replace("\r\n", " ").Replace('\n', ' ');
            Console.Out.WriteLine(prefix == null ? text : prefix + text);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit copies nothing here.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
