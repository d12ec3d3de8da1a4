/*
 * Parents each instanced player under this object and renames it, subscribing in Awake and
 * unsubscribing in OnDestroy.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class PlayerOrganizer : MonoBehaviour
    {
        private void Awake()
        {
            PlayerController.OnPlayerInstanced.AddListener(PlayerAdded);
        }

        private void OnDestroy()
        {
            PlayerController.OnPlayerInstanced.RemoveListener(PlayerAdded);
        }

        private void PlayerAdded(PlayerController player)
        {
            player.transform.parent = transform;
            string firstName = player.IsOwner ? "Local" : "Remote";
            // For example, an owned player of type TestPlayer with user name abc becomes
            // "Local_Test_abc".
            player.name = firstName + "_" + player.GetType().Name.Replace("Player", "") + "_" + player.UserName;
        }
    }
}
