// Stand-in for UnityEngine.InputSystem (the new input system): a mouse and a keyboard exist once
// added (InputSystem.AddDevice), and their controls read the state that StandInInput holds.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static partial class InputSystem
    {
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            device.MakeCurrent();
            return device;
        }

        internal static void RemoveAllDevices()
        {
            Mouse.current?.RemoveCurrent();
            Keyboard.current?.RemoveCurrent();
        }
    }

    public abstract partial class InputDevice
    {
        public virtual void MakeCurrent() { }
        internal virtual void RemoveCurrent() { }
    }

    public partial class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }

        public Vector2Control position { get; } = new Vector2Control(() => StandInInput.MousePosition, () => StandInInput.PreviousMousePosition);
        /// <summary>
        /// The previous-frame value of delta is always zero in this stub, where Unity gives the
        /// delta of the last frame.
        /// </summary>
        public Vector2Control delta { get; } = new Vector2Control(() => StandInInput.MousePosition - StandInInput.PreviousMousePosition, () => Vector2.zero);
        public ButtonControl leftButton { get; } = new ButtonControl(KeyCode.Mouse0);
        public ButtonControl rightButton { get; } = new ButtonControl(KeyCode.Mouse1);
        public ButtonControl middleButton { get; } = new ButtonControl(KeyCode.Mouse2);

        public override void MakeCurrent() { current = this; }
        internal override void RemoveCurrent() { if (current == this) current = null; }
    }

    public partial class Keyboard : InputDevice
    {
        public static Keyboard current { get; private set; }

        public KeyControl leftAltKey { get; } = new KeyControl(KeyCode.LeftAlt);
        public KeyControl leftShiftKey { get; } = new KeyControl(KeyCode.LeftShift);

        public override void MakeCurrent() { current = this; }
        internal override void RemoveCurrent() { if (current == this) current = null; }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public partial class ButtonControl
    {
        private readonly KeyCode _key;
        public ButtonControl(KeyCode key) { _key = key; }

        /// <summary>
        /// Buttons and keys read the legacy Input state for their KeyCode in this stub, unlike
        /// Unity, where these controls read the device's own state.
        /// </summary>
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
