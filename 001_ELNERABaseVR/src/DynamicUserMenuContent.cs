/*
 * Spawns this menu content for each VR player as it is instanced, by listening to a static player
 * event from Awake until OnDestroy. It then sets up the resulting tab: enabled when StartEnabled
 * is set, and also selected for the local owner when StartSelected is set.
 */
using System.Collections;
using Zenject;

namespace ELNERA.BaseVR
{
    public class DynamicUserMenuContent : DynamicMenuCreator
    {
        public bool StartEnabled = true;
        public bool StartSelected;

        protected virtual void Awake()
        {
            PlayerController.OnPlayerInstanced.AddListener(OnPlayerInstanced);
        }

        // The event is static: a menu content left behind by a scene would spawn into the next scene's players.
        protected virtual void OnDestroy() => PlayerController.OnPlayerInstanced.RemoveListener(OnPlayerInstanced);

        private void OnPlayerInstanced(PlayerController player)
        {
            // Players that are not a VRPlayer get nothing.
            if (player is VRPlayer vrPlayer)
            {
                Spawn(vrPlayer);
            }
        }

        protected override void OnSpawn(VRPlayer player, UserMenuTab tab, BaseUnity.DisplayGroup panel)
        {
            if (StartEnabled)
            {
                tab.Enable(false);

                if (StartSelected && player.IsOwner)
                {
                    StartCoroutine(SelectRoutine(player.UserMenu, tab));
                }
            }
        }

        /// <summary>
        /// Polls once per frame, so selection waits until the owner's menu reports that it is
        /// initialized.
        /// </summary>
        IEnumerator SelectRoutine(UserMenu menu, UserMenuTab tab)
        {
            while (!menu.IsInitialized)
            {
                yield return null;
            }

            tab.Select();
        }
    }
}
