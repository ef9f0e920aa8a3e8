// Stands in for UnityEngine.Input: keys, mouse and axes, fed by the console (key, mouse, axis).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public static class Input
    {
        // Unity's mouse axes are per-frame deltas; the others hold their value until changed.
        static readonly string[] MOUSE_AXES = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        static readonly bool[] _buttons = new bool[3], _buttons_down = new bool[3], _buttons_up = new bool[3];
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetMouseButton(int button) => _buttons[button];
        public static bool GetMouseButtonDown(int button) => _buttons_down[button];
        public static bool GetMouseButtonUp(int button) => _buttons_up[button];
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float v) ? v : 0f;

        internal static void Key(KeyCode key, bool down)
        {
            if (down) _keys.Add(key); else _keys.Remove(key);
        }

        internal static void Button(int button, bool down)
        {
            if (_buttons[button] == down) return;
            _buttons[button] = down;
            (down ? _buttons_down : _buttons_up)[button] = true;
        }

        internal static void Move(float x, float y)
        {
            _axes["Mouse X"] = (x - mousePosition.x) * 0.1f;
            _axes["Mouse Y"] = (y - mousePosition.y) * 0.1f;
            mousePosition = new Vector3(x, y, 0);
        }

        internal static void Axis(string name, float value) => _axes[name] = value;

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) _buttons_down[i] = _buttons_up[i] = false;
            foreach (string axis in MOUSE_AXES) _axes.Remove(axis);
        }

        internal static void Reset()
        {
            EndFrame();
            _keys.Clear();
            _axes.Clear();
            for (int i = 0; i < 3; i++) _buttons[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
