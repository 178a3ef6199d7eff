// Stand-in for Unity's engine (UnityEngine): Input, Touch, TouchPhase, Screen, SystemInfo, Application.
// Not the real engine; plain and small. The host sets the values:
//   Host.Keys (keys held; GetKey reads the set as it was when the frame began, GetKeyDown is true in the frame
//   a key became held), Host.Touches (this frame's touches, phases set by the host),
//   Host.Acceleration (Input.acceleration); Screen.width/height/dpi, Application.isMobilePlatform and
//   SystemInfo.supportsAccelerometer have setters. Host.Reset() restores the defaults below.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static readonly List<Touch> Touches = new List<Touch>();
        public static Vector3 Acceleration;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // Called by Host.Frame(): takes this frame's snapshot of Host.Keys.
        internal static void BeginFrame()
        {
            down.Clear();
            foreach (KeyCode k in Host.Keys)
            {
                if (!held.Contains(k))
                {
                    down.Add(k);
                }
            }
            held.Clear();
            held.UnionWith(Host.Keys);
        }

        internal static void ResetDefaults()
        {
            Host.Keys.Clear();
            Host.Touches.Clear();
            Host.Acceleration = new Vector3(0f, 0f, 0f);
            held.Clear();
            down.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static int touchCount
        {
            get { return Host.Touches.Count; }
        }

        public static Touch[] touches
        {
            get { return Host.Touches.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return Host.Touches[index];
        }

        public static Vector3 acceleration
        {
            get { return Host.Acceleration; }
        }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;

        internal static void ResetDefaults()
        {
            width = 1280;
            height = 720;
            dpi = 96f;
        }
    }

    public static class SystemInfo
    {
        public static bool supportsAccelerometer { get; set; }
    }

    public static class Application
    {
        public static bool isMobilePlatform { get; set; }
    }
}
