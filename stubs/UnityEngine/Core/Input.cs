// Stand-in for UnityEngine's Input: what example/ or a test sets between frames (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        static Vector3 mouse, mouseLastFrame, mouseDelta;
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<int> pendingDown = new HashSet<int>(), pendingUp = new HashSet<int>();

        public static Vector3 mousePosition => mouse;

        public static bool GetMouseButton(int button) => held.Contains(button);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);

        // Keys share the tables with mouse buttons, offset past the button numbers.
        public static bool GetKeyUp(KeyCode key) => up.Contains(1000 + (int)key);

        // "Mouse X"/"Mouse Y" are this frame's pointer movement * 0.1 (Unity's default sensitivity).
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return mouseDelta.x * 0.1f;
            if (axisName == "Mouse Y") return mouseDelta.y * 0.1f;
            return 0f;
        }

        public static void SetMousePosition(Vector3 position) => mouse = position;
        public static void SetMouseButton(int button, bool pressed) => Set(button, pressed);
        public static void SetKey(KeyCode key, bool pressed) => Set(1000 + (int)key, pressed);

        // A change shows as Down/Up during the next frame only.
        static void Set(int code, bool pressed)
        {
            if (pressed == held.Contains(code)) return;
            if (pressed) { held.Add(code); pendingDown.Add(code); }
            else { held.Remove(code); pendingUp.Add(code); }
        }

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            down.UnionWith(pendingDown);
            up.UnionWith(pendingUp);
            pendingDown.Clear();
            pendingUp.Clear();
            mouseDelta = mouse - mouseLastFrame;
            mouseLastFrame = mouse;
        }

        internal static void Clear()
        {
            mouse = mouseLastFrame = mouseDelta = new Vector3(0f, 0f, 0f);
            foreach (var s in new[] { held, down, up, pendingDown, pendingUp }) s.Clear();
        }
    }
}
