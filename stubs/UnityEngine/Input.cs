// Stand-in for the engine's Input: keys, mouse, axes, touches and the device orientation, fed by the
// host (a pressed key is down for one frame and up the next).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Sticky = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Released = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly List<Touch> QueuedTouches = new List<Touch>();
        private static Touch[] _touches = new Touch[0];

        /// <summary>
        /// Settable here so the host can feed them, while in Unity mousePosition, deviceOrientation
        /// and acceleration are read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; }
        /// <summary>
        /// Always true in this stub, whatever the device, while Unity reports whether the device
        /// has touch input.
        /// </summary>
        public static bool touchSupported { get { return true; } }

        /// <summary>Host: the key is down during the next frame and released after it.</summary>
        public static void PressKey(KeyCode key) { Queued.Add(key); }
        /// <summary>Host: holds or releases a key across frames.</summary>
        public static void HoldKey(KeyCode key, bool held)
        {
            if (held) { Queued.Add(key); Sticky.Add(key); }
            else if (Sticky.Remove(key)) Released.Add(key);
        }
        /// <summary>Host: sets an axis ("Horizontal", "Vertical", ...) until it is set again.</summary>
        public static void SetAxis(string name, float value) { Axes[name] = value; }
        /// <summary>Host: a touch seen during the next frame.</summary>
        public static void AddTouch(Touch touch) { QueuedTouches.Add(touch); }

        internal static void BeginFrame()
        {
            _down = new HashSet<KeyCode>(Queued.Where(k => !Held.Contains(k)));
            Held.UnionWith(Queued);
            Queued.Clear();
            Held.ExceptWith(Released);
            _up.UnionWith(Released);
            Released.Clear();
            _touches = QueuedTouches.ToArray();
            QueuedTouches.Clear();
        }

        internal static void EndFrame()
        {
            _up = new HashSet<KeyCode>(_down.Where(k => !Sticky.Contains(k)));
            Held.ExceptWith(_up);
            _down.Clear();
        }

        internal static void ResetState()
        {
            Queued.Clear(); Held.Clear(); Sticky.Clear(); Released.Clear(); _down.Clear(); _up.Clear(); Axes.Clear(); QueuedTouches.Clear();
            _touches = new Touch[0];
            deviceOrientation = DeviceOrientation.LandscapeLeft;
        }

        public static bool GetKey(KeyCode key) { return Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        /// <summary>A virtual button named like a key ("Escape", "Space") follows that key, as the input manager maps it.</summary>
        public static bool GetButton(string name) { return GetAxisRaw(name) != 0f || GetKey(name); }
        public static bool GetButtonDown(string name) { return GetKeyDown(name); }
        public static bool GetButtonUp(string name) { return GetKeyUp(name); }
        public static bool anyKey { get { return Held.Count > 0; } }
        public static bool anyKeyDown { get { return _down.Count > 0; } }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>The axis the host set, else the movement keys (arrows and WASD).</summary>
        public static float GetAxis(string name)
        {
            // Keys drive Horizontal and Vertical straight to -1, 0 or 1 with no smoothing, unlike
            // Unity's GetAxis, which eases keyboard axes; any other name not set by the host gives
            // 0 here, where Unity throws an ArgumentException.
            if (Axes.TryGetValue(name, out float v)) return v;
            if (name == "Horizontal") return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
            if (name == "Vertical") return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
            return 0f;
        }
        public static float GetAxisRaw(string name) { return GetAxis(name); }

        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        private static KeyCode Parse(string name)
        {
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)Enum.Parse(typeof(KeyCode), name.ToUpperInvariant());
            // A name that is no key gives KeyCode.None here, so the query is false, while Unity
            // throws an ArgumentException for an unknown key name.
            return Enum.TryParse(name.Replace(" ", string.Empty), true, out KeyCode k) ? k : KeyCode.None;
        }
    }
}
