// Stand-in for Battlehub's MenuControl Menu: a pop-up menu that holds its items and runs the one
// clicked (Click, by path, stands in for the pointer) if its validation passes; nothing is drawn.
using System;
using System.Linq;
using UnityEngine;

namespace Battlehub.UIControls.MenuControl
{
    public class Menu : MonoBehaviour
    {
        [SerializeField] private MenuItemInfo[] m_items = new MenuItemInfo[0];

        public MenuItemInfo[] Items
        {
            get => m_items;
            set => m_items = value ?? new MenuItemInfo[0];
        }

        /// <summary>Raised before the menu shows, so its items can be built for this opening.</summary>
        public event EventHandler Opening;
        public event EventHandler Closed;

        public bool IsOpened { get; private set; }

        public void Open()
        {
            Opening?.Invoke(this, EventArgs.Empty);
            IsOpened = true;
        }

        public void Close()
        {
            if (!IsOpened) return;
            IsOpened = false;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public static bool IsValid(MenuItemInfo item)
        {
            var args = new MenuItemValidationArgs(item.Command);
            item.Validate?.Invoke(args);
            return args.IsValid;
        }

        /// <summary>
        /// Clicks the open menu's item with this path: a disabled or missing item does nothing;
        /// otherwise the menu closes and the item's action runs with its command.
        /// </summary>
        public bool Click(string path)
        {
            var item = IsOpened ? Items.FirstOrDefault(i => i.Path == path) : null;
            if (item == null || !IsValid(item)) return false;
            Close();
            item.Action?.Invoke(item.Command);
            return true;
        }
    }
}
