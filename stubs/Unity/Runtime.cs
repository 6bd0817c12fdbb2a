// Stand-in for Unity's Debug (to Console.Out; errors and warnings marked), Time (a fixed 1/60 s step
// per frame, a real stopwatch since startup), Input (keys the host pressed for the frame), KeyCode and
// Application.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("WARNING: " + Text(message));
        public static void LogError(object message) => Console.Out.WriteLine("ERROR: " + Text(message));
        internal static void LogException(Exception e) => LogError(e);
        static string Text(object m) => m?.ToString() ?? "Null";
    }

    public static class Time
    {
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        internal static int _frame;
        public static float deltaTime => 1f / 60;
        public static float time => _frame / 60f;
        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;
    }

    public enum KeyCode { Space, Alpha1, Alpha2, Alpha3, I, M }

    public static class Input
    {
        internal static HashSet<KeyCode> _down = new HashSet<KeyCode>(), _next = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
    }

    public static class Application
    {
        internal static readonly string _defaultPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static bool isPlaying { get; internal set; }
        public static bool isEditor { get; internal set; }
        public static string persistentDataPath { get; internal set; } = _defaultPath;
    }
}
