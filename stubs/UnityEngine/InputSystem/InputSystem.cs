// Stand-in for UnityEngine.InputSystem (the new input system): a desktop's mouse and keyboard exist
// from the start, and their controls read the state that StandInInput holds.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public partial class Mouse
    {
        /// <summary>
        /// Unity's Mouse.current and Keyboard.current are null while no such device is connected;
        /// this stub always has one of each from the start.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control(() => StandInInput.MousePosition, () => StandInInput.PreviousMousePosition);
        public Vector2Control delta { get; } = new Vector2Control(() => StandInInput.MousePosition - StandInInput.PreviousMousePosition, () => Vector2.zero);
        public ButtonControl leftButton { get; } = new ButtonControl(KeyCode.Mouse0);
        public ButtonControl rightButton { get; } = new ButtonControl(KeyCode.Mouse1);
        public ButtonControl middleButton { get; } = new ButtonControl(KeyCode.Mouse2);
    }

    public partial class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl leftAltKey { get; } = new KeyControl(KeyCode.LeftAlt);
        public KeyControl leftShiftKey { get; } = new KeyControl(KeyCode.LeftShift);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public partial class ButtonControl
    {
        private readonly KeyCode _key;
        public ButtonControl(KeyCode key) { _key = key; }

        public bool isPressed => Input.GetKey(_key);
        public bool wasPressedThisFrame => Input.GetKeyDown(_key);
        public bool wasReleasedThisFrame => Input.GetKeyUp(_key);
    }

    public partial class KeyControl : ButtonControl
    {
        public KeyControl(KeyCode key) : base(key) { }
    }

    public partial class Vector2Control
    {
        private readonly Func<Vector2> _current, _previous;
        public Vector2Control(Func<Vector2> current, Func<Vector2> previous) { _current = current; _previous = previous; }

        public Vector2 ReadValue() => _current();
        public Vector2 ReadValueFromPreviousFrame() => _previous();
    }
}
