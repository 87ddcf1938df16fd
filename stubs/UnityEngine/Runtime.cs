// Stand-in for the Unity engine: Debug, Time, Screen, Application and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The log is locked: the world generator logs from its own thread.
    public static class Debug
    {
        private static readonly object gate = new object();
        private static readonly List<string> lines = new List<string>();

        public static void Log(object message)
        {
            Add(Text(message));
        }

        public static void LogWarning(object message)
        {
            Add("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Add("Error: " + Text(message));
        }

        // Unity draws this only as a gizmo; nothing to do here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        internal static void Exception(Exception e)
        {
            Add("Error: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static List<string> Take()
        {
            lock (gate)
            {
                List<string> taken = new List<string>(lines);
                lines.Clear();
                return taken;
            }
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Add(string line)
        {
            lock (gate)
            {
                lines.Add(line);
            }
        }
    }

    public static class Time
    {
        internal static double clock;

        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        // The stand-in has one scene (index 0); it is rebuilt at the end of the current frame.
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex != 0 || mode != LoadSceneMode.Single)
            {
                Debug.LogError("The stand-in can only load scene 0 in Single mode.");
                return;
            }
            Engine.loadPending = true;
        }
    }
}
