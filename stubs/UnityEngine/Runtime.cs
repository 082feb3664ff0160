// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: Time, Application, PlayerPrefs,
// QualitySettings, Debug and Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, levelStart, real;

        /// The last frame's length times timeScale.
        public static float deltaTime { get; private set; }
        public static float time => (float)t;
        public static float timeSinceLevelLoad => (float)(t - levelStart);
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)real;

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds * timeScale;
            t += deltaTime;
            real += seconds;
        }
        internal static void Reset() { t = levelStart = real = 0; deltaTime = 0f; timeScale = 1f; frameCount = 0; }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static bool isLoadingLevel => Engine.pendingLoad >= 0;
        /// Engine.DataRoot, made if missing.
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataRoot); return Engine.DataRoot; } }
        /// The level is loaded at the end of the current frame.
        public static void LoadLevel(int index) { Engine.pendingLoad = index; }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    /// Kept in the file Engine.DataRoot/prefs, rewritten on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath => Path.Combine(Engine.DataRoot, "prefs");
        internal static void Forget() { data = null; }

        static Dictionary<string, object> Data()
        {
            if (data != null) return data;
            data = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return data;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string k = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                var ci = CultureInfo.InvariantCulture;
                if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, ci, out var i)) data[k] = i;
                else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, ci, out var f)) data[k] = f;
                else if (p[0] == "s") data[k] = v;
            }
            return data;
        }

        static void Put(string key, object value) { Data()[key] = value; Save(); }
        static T Get<T>(string key, T def) => Data().TryGetValue(key, out var v) && v is T t ? t : def;

        public static void SetInt(string key, int value) => Put(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Put(key, value);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Put(key, value);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Data().ContainsKey(key);
        public static void DeleteKey(string key) { Data().Remove(key); Save(); }
        public static void DeleteAll() { Data().Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataRoot);
            var lines = new List<string>();
            foreach (var kv in Data())
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// Quality levels 0 to 5; 3 at start.
    public static class QualitySettings
    {
        static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, 5); }
        internal static void Reset() { level = 3; }
    }

    public static class Debug
    {
        static string Text(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => Engine.Print(Text(message));
        public static void Log(object message, Object context) => Engine.Print(Text(message));
        public static void LogWarning(object message) => Engine.Print(Text(message));
        public static void LogError(object message) => Engine.Print(Text(message));
        public static void LogException(Exception exception) => Engine.LogException(exception);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }
}
