using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A user menu panel for one of the player's tools: when the player's container creates it,
    /// the panel is handed the player's tool of that type, before its Awake and Start.
    /// </summary>
    public abstract class ToolMenuPanel<T> : MonoBehaviour where T : Tool
    {
        [Inject]
        private void InjectTool(PlayerController player)
        {
            Initialize(player.GetComponentInChildren<T>(true));
        }

        protected abstract void Initialize(T tool);
    }
}
