/*
 * Serializable snapshot of one button as three independent flags.
 */
using System;

namespace ELNERA.BaseVR {
    [Serializable]
    public struct ButtonState {
        public bool Pressed;
        public bool Down;
        public bool Up;

        public ButtonState(bool pressed, bool down, bool up) {
            this.Pressed = pressed;
            this.Down = down;
            this.Up = up;
        }

        /// <summary>
        /// Only Pressed counts, so a state with just Down or Up set tests false.
        /// </summary>
        public static implicit operator bool(ButtonState button) {
            return button.Pressed;
        }
    }
}
