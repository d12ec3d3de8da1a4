/*
 * On copies not owned locally, destroys the listed SteamVR components and activates the controller
 * objects.
 */
using ELNERA.BaseNetworking;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class VRPlayerNetworkSetup : NetworkedBehaviour
    {
        public GameObject[] Controllers;
        public Component[] SteamVRComponents;

        private void Awake()
        {
            // Owned copies keep those components and leave the controllers' active state as it is.
            if (!IsOwner)
            {
                foreach (var steamVR in SteamVRComponents)
                {
                    Destroy(steamVR);
                }

                foreach (var obj in Controllers)
                {
                    obj.SetActive(true);
                }
            }
        }
    }
}
