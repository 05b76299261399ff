// Stand-in for UnityEngine.Input (Unity engine, not served by any registry): mouse and key state the host sets; Down/Up are worked out at the start of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        private static readonly HashSet<int> s_Held = new HashSet<int>(), s_Prev = new HashSet<int>(),
            s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
        private const int MouseBase = 100000;

        /// <summary>The pointer in screen pixels (origin bottom-left); the host sets it.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host hook: holds or releases a mouse button from the next frame on.</summary>
        public static void SetMouseButton(int button, bool held) => Set(MouseBase + button, held);

        /// <summary>Host hook: holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held) => Set((int)key, held);

        private static void Set(int code, bool held)
        {
            if (held) s_Held.Add(code); else s_Held.Remove(code);
        }

        internal static void NewFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (int c in s_Held) if (!s_Prev.Contains(c)) s_Down.Add(c);
            foreach (int c in s_Prev) if (!s_Held.Contains(c)) s_Up.Add(c);
            s_Prev.Clear();
            s_Prev.UnionWith(s_Held);
        }

        internal static void ResetState()
        {
            s_Held.Clear(); s_Prev.Clear(); s_Down.Clear(); s_Up.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetMouseButton(int button) => s_Prev.Contains(MouseBase + button);
        public static bool GetMouseButtonDown(int button) => s_Down.Contains(MouseBase + button);
        public static bool GetMouseButtonUp(int button) => s_Up.Contains(MouseBase + button);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains((int)key);
        public static bool anyKey => s_Prev.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
