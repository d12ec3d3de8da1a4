using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The modifier keys that must be held with a hotkey.
    /// </summary>
    [Flags]
    public enum HotkeyFlags
    {
        None = 0,
        Ctrl = 1,
        Shift = 2,
        Alt = 4
    }
}
