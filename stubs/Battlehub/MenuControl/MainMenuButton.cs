// Stand-in for Battlehub's MenuControl MainMenuButton: a main-menu bar button that opens its menu.
using UnityEngine;

namespace Battlehub.UIControls.MenuControl
{
    public class MainMenuButton : MonoBehaviour
    {
        [SerializeField] private Menu m_menu;

        public Menu Menu
        {
            get => m_menu;
            set => m_menu = value;
        }
    }
}
