// Stand-in for the Unity engine: Application (data folder, platform, OpenURL, Quit) and Debug, writing to Engine.Log.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string dataFolder;

        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null)
                {
                    // The folder is under the system temp path, unlike Unity's per-application
                    // folder.
                    dataFolder = Path.Combine(Path.GetTempPath(), "engine-data");
                    Directory.CreateDirectory(dataFolder);
                }
                return dataFolder;
            }
        }

        public static RuntimePlatform platform { get { return Engine.Platform; } }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The URL is only logged here, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Engine.WriteLog("OpenURL " + url); }

        /// <summary>
        /// This only sets a flag, whereas Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.WriteLog(Text(message)); }
        public static void LogWarning(object message) { Engine.WriteLog("Warning: " + Text(message)); }
        public static void LogError(object message) { Engine.WriteLog("Error: " + Text(message)); }

        // One line: the exception, its message and where it was thrown.
        public static void LogException(Exception exception)
        {
            string where = "";
            if (exception.StackTrace != null)
            {
                string first = exception.StackTrace.Split('\n')[0].Trim();
                if (first.Length > 0)
                    where = " (" + first + ")";
            }
            Engine.WriteLog("Exception: " + exception.GetType().Name + ": " + exception.Message + where);
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
