// Stands in for UnityEngine.Application, RuntimePlatform, SystemLanguage, LogType and Debug (the log goes to stderr).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Chinese = 6, English = 10, Korean = 23, ChineseSimplified = 40 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always Android here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Always false here, while Unity gives true inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always English here; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        // GAME_DATA_DIR if set, else ~/.local/share/runner-game.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "runner-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // The app ends at the end of the frame (at once outside a frame).
        public static void Quit() { EngineLoop.RequestQuit(); }

        static bool s_inCallback;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb == null || s_inCallback) return;
            s_inCallback = true;
            try { cb(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("Exception in logMessageReceived: " + e); }
            finally { s_inCallback = false; }
        }

        internal static void Reset() { logMessageReceived = null; targetFrameRate = -1; }
    }

    public static class Debug
    {
        static readonly object s_lock = new object();

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        /// <summary>
        /// The context is ignored here; Unity links the message to it in the Console.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception)
        {
            // The engine's reflection frames say nothing about the game; they are left out.
            string[] lines = (exception.StackTrace ?? "").Split('\n');
            string stack = string.Join("\n", Array.FindAll(lines, l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")));
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, stack.TrimEnd());
        }
        /// <summary>
        /// Only a warning here; Unity pauses the Editor.
        /// </summary>
        public static void Break() { Write(LogType.Warning, "Debug.Break (ignored)", ""); }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_lock)
            {
                string prefix = type == LogType.Log ? "" : type + ": ";
                Console.Error.WriteLine(prefix + text + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : ""));
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
