/*
 * Turns XR rendering on only while a VR player owned locally exists. Awake subscribes to the
 * player creation and destruction events and starts with XR off, each handler switches XR only for
 * a locally owned VRPlayer, and OnDestroy removes the listeners.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseVR;
using UnityEngine;
using UnityEngine.XR;

namespace ELNERA.XRProj
{
    /// <summary>
    /// An order of -50 runs this Awake before scripts at the default order, so the listeners and
    /// the XR-off state are in place first.
    /// </summary>
    [DefaultExecutionOrder(-50)]
    public class DynamicVRService : MonoBehaviour
    {
        private void Awake()
        {
            PlayerController.OnPlayerInstanced.AddListener(OnPlayerInstanced);
            PlayerController.OnPlayerDestroyed.AddListener(OnPlayerDestroyed);

            Internal_SetVREnabled(false);
        }

        private void OnDestroy()
        {
            PlayerController.OnPlayerInstanced.RemoveListener(OnPlayerInstanced);
            PlayerController.OnPlayerDestroyed.RemoveListener(OnPlayerDestroyed);
        }

        private void OnPlayerInstanced(PlayerController player)
        {
            if (IsOwnerAndVR(player))
            {
                Internal_SetVREnabled(true);
            }
        }

        private void OnPlayerDestroyed(PlayerController player)
        {
            if (IsOwnerAndVR(player))
            {
                Internal_SetVREnabled(false);
            }
        }

        private bool IsOwnerAndVR(PlayerController player)
        {
            return player.IsOwner && player is VRPlayer;
        }
        
        private void Internal_SetVREnabled(bool enable)
        {
            // vSync is off (0) while XR is on and waits for every vertical blank (1) otherwise.
            XRSettings.enabled = enable;
            QualitySettings.vSyncCount = enable ? 0 : 1;
        }
    }
}
