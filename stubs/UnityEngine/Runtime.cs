// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: Time, Application, PlayerPrefs,
// QualitySettings, Debug and Screen.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, levelStart;

        /// The last frame's length times timeScale.
        public static float deltaTime { get; private set; }
        public static float time => (float)t;
        public static float timeSinceLevelLoad => (float)(t - levelStart);
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds * timeScale;
            t += deltaTime;
        }
        internal static void Reset() { t = levelStart = 0; deltaTime = 0f; timeScale = 1f; frameCount = 0; }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        /// Engine.DataRoot, made if missing.
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataRoot); return Engine.DataRoot; } }
        /// The level is loaded at the end of the current frame.
        public static void LoadLevel(int index) { Engine.pendingLoad = index; }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    /// Kept in the file Engine.DataRoot/prefs (a line a key: name, tab, value), rewritten on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> data;

        static string FilePath => Path.Combine(Engine.DataRoot, "prefs");
        internal static void Forget() { data = null; }

        static Dictionary<string, int> Data()
        {
            if (data != null) return data;
            data = new Dictionary<string, int>();
            if (!File.Exists(FilePath)) return data;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length == 2 && int.TryParse(p[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)) data[p[0]] = v;
            }
            return data;
        }

        public static int GetInt(string key, int defaultValue = 0) => Data().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value)
        {
            Data()[key] = value;
            Directory.CreateDirectory(Engine.DataRoot);
            var lines = new List<string>();
            foreach (var kv in data) lines.Add(kv.Key + "\t" + kv.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// Quality levels 0 to 5; 3 at start.
    public static class QualitySettings
    {
        static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, 5); }
        internal static void Reset() { level = 3; }
    }

    public static class Debug
    {
        static string Text(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => Engine.Print(Text(message));
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }
}
