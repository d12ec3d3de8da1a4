using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>A tab of the user menu: selecting it shows its panel and hides the others'.</summary>
    public class UserMenuTab : MonoBehaviour
    {
        private UserMenu _menu;

        public string Id { get; private set; }
        public string Title { get; set; }
        public Sprite Icon { get; private set; }
        public DisplayGroup Panel { get; private set; }
        public int Order { get; private set; }
        public bool IsPrimary { get; private set; }

        internal void Setup(UserMenu menu, string id, Sprite icon, DisplayGroup panel, int order, bool isPrimary)
        {
            _menu = menu;
            Id = id;
            Icon = icon;
            Panel = panel;
            Order = order;
            IsPrimary = isPrimary;
        }

        public void Select() => _menu.Select(this);

        /// <summary>Shows the tab in the menu, selecting it when asked.</summary>
        public void Enable(bool select)
        {
            gameObject.SetActive(true);
            if (select) Select();
        }
    }
}
