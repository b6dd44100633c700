// Stand-in for Unity's platform services: console log, fixed portrait screen, application data folder, PlayerPrefs file, no keyboard.
using System;
using System.Collections;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string prefix, object message)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
                Console.Out.Flush();
            }
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 750 by 1334 here, whereas Unity reports the real display or window
        /// size.
        /// </summary>
        public static int width => 750;
        public static int height => 1334;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".local", "share", "Game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// This stub returns without stopping anything, whereas Unity closes the player.
        /// </summary>
        public static void Quit() { }
    }

    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static JsonData Read()
        {
            JsonData prefs = File.Exists(FilePath) ? JsonMapper.ToObject(File.ReadAllText(FilePath)) : new JsonData();
            prefs.SetJsonType(JsonType.Object);
            return prefs;
        }

        public static int GetInt(string key, int defaultValue)
        {
            JsonData prefs = Read();
            return prefs.ContainsKey(key) && prefs[key].IsInt ? (int)prefs[key] : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            JsonData prefs = Read();
            prefs[key] = value;
            // Each change is written to the file at once here, whereas Unity keeps changes in
            // memory until PlayerPrefs.Save or quit.
            File.WriteAllText(FilePath, prefs.ToJson());
        }

        public static void DeleteKey(string key)
        {
            JsonData prefs = Read();
            if (prefs.ContainsKey(key))
            {
                ((IDictionary)prefs).Remove(key);
                File.WriteAllText(FilePath, prefs.ToJson());
            }
        }
    }

    public static class Input
    {
        /// <summary>
        /// This stub always returns false, whereas Unity reports the key pressed this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        G = 103,
        H = 104,
    }
}
