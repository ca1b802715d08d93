// Stand-in for the Unity engine (UnityEngine): Input (a key state that the start and the tests press; edges counted per frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> downNow = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> upNow = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool press)> queued = new List<(KeyCode, bool)>();

        /// <summary>Stand-in: the key goes down at the start of the next frame.</summary>
        public static void Press(KeyCode key) => queued.Add((key, true));

        /// <summary>Stand-in: the key comes up at the start of the next frame.</summary>
        public static void Release(KeyCode key) => queued.Add((key, false));

        /// <summary>Stand-in: every key held comes up at the start of the next frame.</summary>
        public static void ReleaseAll()
        {
            foreach (KeyCode k in held) queued.Add((k, false));
        }

        /// <summary>At the start of each frame: the queued presses and releases land and make this frame's edges.</summary>
        internal static void FrameStarted()
        {
            downNow.Clear();
            upNow.Clear();
            foreach (var (key, press) in queued)
            {
                if (press) { if (held.Add(key)) downNow.Add(key); }
                else if (held.Remove(key)) upNow.Add(key);
            }
            queued.Clear();
        }

        internal static void Reset()
        {
            held.Clear(); downNow.Clear(); upNow.Clear(); queued.Clear();
            mousePosition = Vector3.zero;
            imeCompositionMode = IMECompositionMode.Auto;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downNow.Contains(key);
        public static bool GetKeyUp(KeyCode key) => upNow.Contains(key);

        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => downNow.Count > 0;

        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => downNow.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => upNow.Contains(KeyCode.Mouse0 + button);

        /// <summary>Settable here so that the start and the tests can move the mouse.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>No mouse motion, wheel or stick is simulated: every axis rests at 0.</summary>
        public static float GetAxis(string axisName) => 0f;

        /// <summary>No joysticks are attached.</summary>
        public static string[] GetJoystickNames() => new string[0];

        public static IMECompositionMode imeCompositionMode { get; set; }
    }
}
