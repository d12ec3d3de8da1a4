using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A user menu panel for one of the player's tools: when the player's container has injected
    /// the panel, it is handed the player's tool of that type as it wakes, before its Start.
    /// </summary>
    public abstract class ToolMenuPanel<T> : MonoBehaviour where T : Tool
    {
        [Inject]
        private PlayerController _player;

        // Not an inject method: a panel's own inject methods (SnapshotPanel's) run after its base's.
        private void Awake()
        {
            Initialize(_player.GetComponentInChildren<T>(true));
        }

        protected abstract void Initialize(T tool);
    }
}
