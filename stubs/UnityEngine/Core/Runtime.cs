// Stand-in for UnityEngine's Time, Debug, Application, Input, Screen, QualitySettings and SystemInfo (Unity engine is not here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        const float maximumDeltaTime = 0.3333333f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        static float s_SavedDelta;
        static bool s_InFixed;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }

        internal static void BeginFixedStep()
        {
            s_InFixed = true;
            s_SavedDelta = deltaTime;
            fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
        }

        internal static void EndFixedStep()
        {
            s_InFixed = false;
            deltaTime = s_SavedDelta;
        }


        internal static void ResetClock()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = 0f;
            frameCount = 0;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type == LogType.Exception ? message.ToString() : "", type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, LinuxPlayer = 13, IPhonePlayer = 8, Android = 11 }


    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Soccer Hero";
        public static string identifier { get; set; } = "com.telvano.soccerhero";

        /// Where PlayerPrefs and the backend stand-in keep their files: GAME_PERSISTENT_DATA_PATH, else a folder in the user's local data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SoccerHero");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { EngineLoop.Quit(); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// The pointer as the player sets it: one mouse, no touches.
    public static class Input
    {
        static bool s_Down, s_WasDown, s_Pressed, s_Released;
        static Vector3 s_Position;
        public static Vector3 mousePosition { get { return s_Position; } }
        public static Vector2 mouseScrollDelta { get; set; }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetMouseButton(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Released; }

        /// Sets where the pointer is and whether it is held; the edges show in the next frame.
        public static void SetMouse(Vector3 position, bool down)
        {
            s_Position = position;
            s_Down = down;
        }

        internal static void BeginFrame()
        {
            s_Pressed = s_Down && !s_WasDown;
            s_Released = !s_Down && s_WasDown;
            s_WasDown = s_Down;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }


    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class SystemInfo
    {
        /// A stable id for this machine's player, kept beside the PlayerPrefs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath)
                        ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void Save() { File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values)); }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }
    }
}
