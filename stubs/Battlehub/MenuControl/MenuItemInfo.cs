// Stand-in for Battlehub's MenuControl MenuItemInfo and its events: one entry of a menu, by path
// ("Edit/Copy"), with the action it runs and the check that enables it.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Battlehub.UIControls.MenuControl
{
    public class MenuItemValidationArgs
    {
        public string Command { get; }
        public bool IsValid { get; set; } = true;

        public MenuItemValidationArgs(string command) { Command = command; }
    }

    [Serializable]
    public class MenuItemEvent : UnityEvent<string> { }

    [Serializable]
    public class MenuItemValidationEvent : UnityEvent<MenuItemValidationArgs> { }

    [Serializable]
    public class MenuItemInfo
    {
        public string Path;
        public string Text;
        public Sprite Icon;
        public string Command;
        public MenuItemEvent Action;
        public MenuItemValidationEvent Validate;
    }
}
