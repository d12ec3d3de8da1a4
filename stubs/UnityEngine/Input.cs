// Stand-in for UnityEngine.Input (the legacy input manager): there is no keyboard or mouse; keys,
// buttons, the pointer and axes are what the host or a test sets through StandInInput, and "down"
// and "up" last the one frame after the change, as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, LeftCommand = 310,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public partial class Input
    {
        public static Vector3 mousePosition => StandInInput.MousePosition;
        public static Vector2 mouseScrollDelta => StandInInput.ScrollDelta;
        public static string inputString => StandInInput.TypedThisFrame;
        public static bool anyKeyDown => StandInInput.AnyDown;

        public static bool GetKey(KeyCode key) => StandInInput.Held(key);
        public static bool GetKeyDown(KeyCode key) => StandInInput.Down(key);
        public static bool GetKeyUp(KeyCode key) => StandInInput.Up(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Buttons of Unity's default input settings and the project's (Shift, Control) map to keys; others are never pressed.</summary>
        public static bool GetButton(string buttonName) => StandInInput.ButtonKeys(buttonName).Exists(GetKey);

        /// <summary>
        /// Unity throws ArgumentException for an axis name that the input manager does not define;
        /// this stub gives 0 for an unknown name, or the value last given to SetAxis.
        /// </summary>
        public static float GetAxisRaw(string axisName) => StandInInput.Axis(axisName);
        /// <summary>
        /// Unity's GetAxis smooths keyboard axes by their gravity and sensitivity, so the value
        /// ramps toward -1 or 1 over several frames; this stub gives the raw value at once, the
        /// same as GetAxisRaw.
        /// </summary>
        public static float GetAxis(string axisName) => StandInInput.Axis(axisName);
    }

    /// <summary>
    /// The input the host or a test gives the stand-in (there are no devices). A change made
    /// between frames shows as "down"/"up" during the next frame.
    /// </summary>
    public static partial class StandInInput
    {
        private static readonly Dictionary<KeyCode, (bool held, int changedFrame)> Keys = new Dictionary<KeyCode, (bool, int)>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static Vector3 _mousePosition, _previousMousePosition;
        private static int _mouseFrame = -1;
        private static Vector2 _scroll;
        private static int _scrollFrame = -1;
        private static string _typed = "";
        private static int _typedFrame = -1;

        private static int NextFrame => Time.frameCount + 1;

        public static void SetKey(KeyCode key, bool held) { Keys[key] = (held, NextFrame); }

        /// <summary>Moves the pointer; the move is the mouse delta of the next frame.</summary>
        public static void MoveMouse(Vector2 position)
        {
            _previousMousePosition = MousePositionForFrame(NextFrame - 1);
            _mousePosition = position;
            _mouseFrame = NextFrame;
        }

        public static void Scroll(Vector2 delta) { _scroll = delta; _scrollFrame = NextFrame; }
        public static void Type(string text) { _typed = text; _typedFrame = NextFrame; }
        public static void SetAxis(string axisName, float value) { Axes[axisName] = value; }

        /// <summary>Releases every key (the stand-in world's reset does it).</summary>
        public static void Reset()
        {
            Keys.Clear();
            Axes.Clear();
            _mousePosition = _previousMousePosition = Vector3.zero;
            _mouseFrame = _scrollFrame = _typedFrame = -1;
            ActionValues.Clear();
        }

        internal static Vector3 MousePosition => _mousePosition;
        internal static Vector3 PreviousMousePosition => MousePositionForFrame(Time.frameCount - 1);
        private static Vector3 MousePositionForFrame(int frame) => frame >= _mouseFrame ? _mousePosition : _previousMousePosition;
        internal static Vector2 ScrollDelta => _scrollFrame == Time.frameCount ? _scroll : Vector2.zero;
        internal static string TypedThisFrame => _typedFrame == Time.frameCount ? _typed : "";

        internal static bool Held(KeyCode key) => Keys.TryGetValue(key, out var s) && s.held && s.changedFrame <= Time.frameCount;
        internal static bool Down(KeyCode key) => Keys.TryGetValue(key, out var s) && s.held && s.changedFrame == Time.frameCount;
        internal static bool Up(KeyCode key) => Keys.TryGetValue(key, out var s) && !s.held && s.changedFrame == Time.frameCount;
        internal static bool AnyDown => Keys.Keys.Any(Down);

        internal static List<KeyCode> ButtonKeys(string button)
        {
            // Unity's default settings also bind joystick buttons to Fire1 to Fire3, Jump, Submit
            // and Cancel, and Unity throws ArgumentException for an undefined button name; this
            // stub has no joystick keys and gives an empty list, so false, for an unknown name.
            switch (button)
            {
                case "Fire1": return new List<KeyCode> { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new List<KeyCode> { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new List<KeyCode> { KeyCode.LeftShift, KeyCode.Mouse2 };
                case "Jump": return new List<KeyCode> { KeyCode.Space };
                case "Submit": return new List<KeyCode> { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
                case "Cancel": return new List<KeyCode> { KeyCode.Escape };
                case "Shift": return new List<KeyCode> { KeyCode.LeftShift, KeyCode.RightShift };
                case "Control": return new List<KeyCode> { KeyCode.LeftControl, KeyCode.RightControl };
                default: return new List<KeyCode>();
            }
        }

        /// <summary>Horizontal and Vertical follow the arrow and WASD keys, as in Unity's defaults; other axes hold the value set.</summary>
        internal static float Axis(string name)
        {
            float Pair(KeyCode neg, KeyCode pos, KeyCode altNeg, KeyCode altPos) =>
                (Held(pos) || Held(altPos) ? 1f : 0f) - (Held(neg) || Held(altNeg) ? 1f : 0f);

            switch (name)
            {
                case "Horizontal": return Pair(KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D);
                case "Vertical": return Pair(KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W);
                default: return Axes.TryGetValue(name, out var v) ? v : 0f;
            }
        }
    }
}
