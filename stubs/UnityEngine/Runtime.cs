// Stand-in for the Unity engine: Time, Input, Application, Screen, QualitySettings, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    // Simulated by the host: each frame starts by moving unscaled time 0.02 s and scaled time 0.02 * timeScale, so
    // after Step(n) Time.time has gone n * 0.02 further (at timeScale 1) and waits of that length are over.
    public static class Time
    {
        internal const double Epsilon = 1E-06;
        private const float Frame = 0.02f;
        internal static double timeD;
        internal static double unscaledD;
        private static float scale = 1f;

        public static float time { get { return (float)timeD; } }
        // Also inside FixedUpdate, where it is the fixed step (one per frame here).
        public static float deltaTime { get { return Frame * scale; } }
        /// <summary>
        /// Fixed at 0.02 s and read-only in this stub, while Unity's fixedDeltaTime defaults to
        /// 0.02 s but can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return Frame; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Advance()
        {
            timeD += 0.02 * scale;
            unscaledD += 0.02;
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledD = 0;
            scale = 1f;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        // True in the frame after Host.PressKey(key).
        public static bool GetKeyDown(KeyCode key) { return Host.down.Contains(key); }
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        // The game is built for Android.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;

        // WATERSHOOTY_DATA_PATH, else ~/.local/share/WaterShooty; read at each use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("WATERSHOOTY_DATA_PATH");
                if (!string.IsNullOrEmpty(path)) return path;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "WaterShooty");
            }
        }

        // Ends the host's loop (Host.Quitted).
        public static void Quit() { Host.quitted = true; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        AutoRotation = 5
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 by 1920 in this stub, which is a portrait phone size. Unity reports the real
        /// screen or window size in pixels.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        /// <summary>
        /// Setting it only stores the value here. In Unity, setting it rotates the device screen on
        /// mobile.
        /// </summary>
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, written on every change; each key has one type, as in Unity.
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        private static Store store;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                if (store == null) Reload();
                return store;
            }
        }

        internal static void Reload()
        {
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : null;
            if (store == null) store = new Store();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
        }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Data.floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Data.strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Data.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.strings[key] = value == null ? "" : value;
            Save();
        }

    }
}
