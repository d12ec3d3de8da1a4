/*
 * Builds a context menu that mirrors the menus of several main-menu buttons, nesting each button's
 * items under that button's label. Awake caches each button's label so its index matches Buttons.
 * AddOptions then walks the buttons in order, refreshing dynamic source menus before copying their
 * items.
 */
using System.Linq;
using Battlehub.UIControls.MenuControl;
using TMPro;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class CopyContextMenuItems : ContextMenuBuilder
    {
        public MainMenuButton[] Buttons;
        private TextMeshProUGUI[] _texts;

        protected override void Awake()
        {
            base.Awake();
            // Indexes line up with Buttons, so Buttons must not be resized or reordered after
            // Awake.
            _texts = Buttons.Select(button => button.GetComponentInChildren<TextMeshProUGUI>()).ToArray();
        }

        public override void AddOptions()
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                AddItems(i);
            }
        }

        private void AddItems(int index)
        {
            MainMenuButton button = Buttons[index];
            if (button.Menu.TryGetComponent(out ContextMenuBuilder builder))
            {
                // A dynamic source menu is rebuilt first so that Menu.Items holds its current
                // options before they are copied.
                if (builder.Dynamic)
                {
                    builder.AddOptions();
                    builder.Build();
                }
            }

            string prefix = _texts[index].text;
            foreach (var item in button.Menu.Items)
            {
                InnerAdd(Clone(prefix, item));
            }
        }

        private MenuItemInfo Clone(string prefix, MenuItemInfo item)
        {
            // Example: the label "Edit" and the item path "Copy/All" give "Edit/Copy/All". Every
            // other field is assigned unchanged from the source item.
            return new MenuItemInfo
            {
                Path = $"{prefix}/{item.Path}",

                Command = item.Command,
                Action = item.Action,
                Validate = item.Validate,
                Text = item.Text,
                Icon = item.Icon
            };
        }
    }
}
