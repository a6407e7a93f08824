// Stand-in for the Unity engine's Time, Input, Screen, Application and Debug: simulated time advanced
// by the player loop, input fed by it, a fixed 1024 x 768 screen, and logging to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Time
    {
        internal const float k_FrameTime = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Fixed at 1/60 s times timeScale, unlike Unity, which measures each real frame.
        /// </summary>
        public static float deltaTime { get { return k_FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return k_FrameTime; } }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public class Input
    {
        internal static readonly List<Touch> sTouches = new List<Touch>();
        internal static readonly HashSet<string> sKeysDown = new HashSet<string>();
        public static bool mousePresent { get { return false; } }
        /// <summary>
        /// Always points straight down, unlike Unity, which reads the device's accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return sTouches.ToArray(); } }
        public static Touch GetTouch(int index) { return sTouches[index]; }
        public static bool GetKeyDown(string name) { return sKeysDown.Contains(name); }
        public static bool GetMouseButton(int button) { return button == 0 && sTouches.Count > 0 && sTouches[0].phase != TouchPhase.Ended; }
    }

    public sealed class Screen
    {
        /// <summary>
        /// A fixed 1024 x 768 here, while Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public enum SystemLanguage { English = 10, Spanish = 34 }

    public class Application
    {
        /// <summary>
        /// A relative path that can be set here, while Unity gives a read-only absolute path.
        /// </summary>
        public static string persistentDataPath = "PlayerData";
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;
    }

    public class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); PlayerLoop.sExceptions++; }
    }
}
