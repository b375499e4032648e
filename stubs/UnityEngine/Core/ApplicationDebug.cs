// Stand-in for UnityEngine (engine core): Application (paths set by the host, Quit asks the host to stop) and Debug (console).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get; private set; } = Path.Combine(Environment.CurrentDirectory, "data");
        public static string persistentDataPath { get; private set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        // Stand-in only: the host and tests say where the game's data and its saves live.
        public static void SetDataPath(string path) { dataPath = path; }
        public static void SetPersistentDataPath(string path) { persistentDataPath = path; }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
