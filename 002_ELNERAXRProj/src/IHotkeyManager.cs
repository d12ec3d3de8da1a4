/*
 * Keeps the list of SystemCommand hotkeys, exposes an OnAddCommand event for additions, and runs a
 * command by its id.
 */
namespace ELNERA.XRProj
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public interface IHotkeyManager {

        public IReadOnlyList<SystemCommand> Commands { get; }
        public event Action<SystemCommand> OnAddCommand;

        public void RegisterCommand(SystemCommand command);
        /// <summary>
        /// Builds a command from an id, a context, a key with optional HotkeyFlags and an action,
        /// registers it, and returns the new command; allowMouseOver and visible are passed in as
        /// flags.
        /// </summary>
        public SystemCommand RegisterCommand(string id, string context, bool allowMouseOver, Action action, KeyCode key, HotkeyFlags flags = HotkeyFlags.None, bool visible = true);
        void InvokeCommand(string id);
    }
}
