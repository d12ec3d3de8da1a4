using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A key together with the modifier keys held with it, for example Ctrl+Z.
    /// </summary>
    public class InputSequence
    {
        public HotkeyFlags Flags { get; }
        public KeyCode Key { get; }

        public InputSequence(HotkeyFlags flags, KeyCode key)
        {
            Flags = flags;
            Key = key;
        }

        /// <summary>
        /// True on the frame the key goes down while exactly the sequence's modifiers are held.
        /// </summary>
        public bool IsPressed()
        {
            return Input.GetKeyDown(Key) && CurrentModifiers() == Flags;
        }

        private static HotkeyFlags CurrentModifiers()
        {
            var flags = HotkeyFlags.None;
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                flags |= HotkeyFlags.Ctrl;
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                flags |= HotkeyFlags.Shift;
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                flags |= HotkeyFlags.Alt;
            return flags;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if ((Flags & HotkeyFlags.Ctrl) != 0) parts.Add("Ctrl");
            if ((Flags & HotkeyFlags.Shift) != 0) parts.Add("Shift");
            if ((Flags & HotkeyFlags.Alt) != 0) parts.Add("Alt");
            parts.Add(Key.ToString());
            return string.Join("+", parts);
        }
    }
}
