/*
 * Shows a prompt frame while VRUtils reports no user present and hides it once a user is detected.
 * Presence is checked at startup and then polled every frame.
 */
using System.Collections;
using ELNERA.BaseVR;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class WaitForHeadsetUI : MonoBehaviour
    {
        [SerializeField] private GameObject _putHeadsetFrame;

        private void Awake()
        {
            if (!IsUserPresent())
            {
                StartCoroutine(WaitForHeadset());
            }
            else
            {
                _putHeadsetFrame.SetActive(false);
            }
        }
        
        private bool IsUserPresent()
        {
            return VRUtils.IsUserPresent();
        }

        private IEnumerator WaitForHeadset()
        {
            _putHeadsetFrame.SetActive(true);
            while (IsUserPresent() == false)
            {
                // Yielding null re-checks once per frame. The loop has no timeout, so the frame
                // stays up until presence is reported.
                yield return null;
            }
            
            _putHeadsetFrame.SetActive(false);
        }
    }
}
