/*
 * Extends the screen player with an optional AR manager. While that manager is active, teleport
 * requests do nothing; otherwise they go to the base teleport. It can also move the player's own
 * transform so that content at a given pose appears at a target pose.
 */
using UnityEngine;

using ELNERA.BaseVR;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;

#nullable enable

namespace ELNERA.XRPlatform
{
    public class ARPlayer : ScreenPlayer
    {
        public IARManager? Manager { get; set; } = default;

        /// <summary>
        /// False both when no manager is assigned and when the assigned one is inactive.
        /// </summary>
        private bool UsingAR => Manager != null && Manager.IsActive;

        public void MakePlayerViewContentRelativeTo(Transform targetTransform, Vector3 contentPosition,
                                                    Quaternion contentRotation)
        {
            MakePlayerViewContentRelativeTo(
                contentPosition, contentRotation, 
                targetTransform.position, targetTransform.rotation);
        }

        public void MakePlayerViewContentRelativeTo(Vector3 contentPosition, Quaternion contentRotation,
                                                    Vector3 targetPosition, Quaternion targetRotation)
        {
            transform.MakeContentAppearAt(contentPosition, contentRotation, targetPosition, targetRotation);
        }

        public async override UniTask DoTeleport(Vector3 position, Quaternion rotation, float time,
                                                 CameraPoseMode mode = CameraPoseMode.Normal, float distance = 1f)
        {
            // If not using AR, behaves just like default teleport.
            if (!UsingAR)
            {
                // Reached only outside AR; with an active AR manager the method completes without
                // moving the player.
                await base.DoTeleport(position, rotation, time, mode);
            }
        }
    }
}
