/*
 * Builds one user-menu entry for a VR player. Spawn creates the content panel through the injected
 * Zenject container and adds it as a tab in the player's UserMenu, using the reference's id, icon
 * and primary flag and this component's Order. It then copies the title onto the tab and its
 * tooltip and passes the result to the subclass's OnSpawn.
 */
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.BaseVR
{
    public abstract class DynamicMenuCreator : MonoBehaviour
    {
        [Inject]
        private DiContainer _container;
        public UserMenuContentReference Reference;
        public int Order;

        protected abstract void OnSpawn(VRPlayer player, UserMenuTab tab, BaseUnity.DisplayGroup panel);

        public void Spawn(VRPlayer player)
        {
            var menu = player.UserMenu;
            // The container must be injected before Spawn runs; creating the prefab through it
            // lets the panel receive its own injections.
            var panel = _container.InstantiatePrefab(Reference.ContentPanel.gameObject).GetComponent<BaseUnity.DisplayGroup>();

            var tab = menu.AddContent(Reference.TabId, Reference.Icon, panel, Order, Reference.IsPrimary);
            // The tab returned by AddContent must carry a UITooltip component, or this line fails.
            tab.GetComponent<UITooltip>().TooltipText = Reference.TabTitle;
            tab.Title = Reference.TabTitle;
            
            OnSpawn(player, tab, panel);
        }
    }
}
