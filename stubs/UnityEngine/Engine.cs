/*
 * Stand-in for Unity's engine statics, written for this project's scripts (not Unity's code):
 * Time (advanced by the stand-in frame loop), Debug (writes to the console and keeps the log),
 * Application (paths and language from settings, platform Android, OpenURL logs the address),
 * Screen (size from a setting), Input (set by the host side) and the enums the scripts name.
 *
 * Settings (environment variables): UNITY_PERSISTENT_DATA_PATH (default: a folder under the
 * system's temporary folder), UNITY_STREAMING_ASSETS_PATH (default: StreamingAssets beside the
 * built program), UNITY_SYSTEM_LANGUAGE (a SystemLanguage name; default: the machine's culture),
 * UNITY_SCREEN (width x height, default 1080x1920).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            // Real time moves by the same fixed step as frame time, whereas Unity's
            // realtimeSinceStartup follows the wall clock.
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message)
        {
            Host.Log.Add((type, message));
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
            Application.Report(message, type == LogType.Exception ? message : "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message?.ToString()); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }

        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }

        public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }

        public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public enum ThreadPriority { Normal = 2 }

    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Russian, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_LogCallback;

        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
        public static int targetFrameRate = -1;
        /// <summary>
        /// This stub always reports Android on whatever machine runs it; Unity reports the platform
        /// the player is actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>Every address OpenURL was asked to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                if (!string.IsNullOrEmpty(setting) && Enum.TryParse(setting, out SystemLanguage lang)) return lang;
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "zh": return CultureInfo.CurrentUICulture.Name.Contains("Hant") || CultureInfo.CurrentUICulture.Name.EndsWith("TW") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "ru": return SystemLanguage.Russian;
                    case "en": return SystemLanguage.English;
                    // A language outside the short enum above, such as a Spanish culture, comes
                    // out as Unknown here, whereas Unity's SystemLanguage names many more
                    // languages.
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// Nothing is opened in a browser, unlike Unity; the address is only recorded and printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

        internal static void Report(string condition, string stackTrace, LogType type) { s_LogCallback?.Invoke(condition, stackTrace, type); }

        internal static void Reset()
        {
            OpenedUrls.Clear();
            s_LogCallback = null;
        }
    }

    public static class Screen
    {
        static int Read(int index, int fallback)
        {
            var setting = Environment.GetEnvironmentVariable("UNITY_SCREEN");
            var parts = string.IsNullOrEmpty(setting) ? new string[0] : setting.Split('x');
            return parts.Length == 2 && int.TryParse(parts[index], out var v) ? v : fallback;
        }

        public static int width { get { return Read(0, 1080); } }

        public static int height { get { return Read(1, 1920); } }
    }

    public static class Input
    {
        /// <summary>Set by the host side.</summary>
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        /// <summary>Mouse buttons that went down this frame; set by the host side.</summary>
        public static readonly HashSet<int> ButtonsDown = new HashSet<int>();

        /// <summary>
        /// This stays true on every frame for as long as the host side leaves the button in
        /// ButtonsDown, because the frame step does not clear it; in Unity it is true only on the
        /// frame the button went down.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return ButtonsDown.Contains(button); }

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            ButtonsDown.Clear();
        }
    }
}
