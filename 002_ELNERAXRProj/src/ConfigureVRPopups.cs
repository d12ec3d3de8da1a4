/*
 * Sets up every popup spawned by the sibling XRPopupPool based on whether PlayerController.Owner
 * is a VRPlayer.
 */
using ELNERA.BaseVR;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(XRPopupPool))]
    public class ConfigureVRPopups : MonoBehaviour
    {
        private void Awake()
        {
            var pool = GetComponent<XRPopupPool>();
            pool.OnObjectSpawned += OnPopupCreated;
        }

        private void OnPopupCreated(XRPopup popup)
        {
            // In VR, popups billboard toward their target and screen mode is off. Otherwise
            // billboarding is off and screen mode is allowed.
            bool inVR = PlayerController.Owner is VRPlayer;
            popup.BillboardMode = inVR ? BillboardMode.Target : BillboardMode.Disabled;
            popup.AllowScreenMode = !inVR;
        }
    }
}
