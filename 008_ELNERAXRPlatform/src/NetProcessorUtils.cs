using ELNERA.BaseNetworking;
using ELNERA.BaseVR;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Gives scene objects what the multi-user presentation needs to share them in the room.
    /// </summary>
    public static class NetProcessorUtils
    {
        /// <summary>
        /// Lets players grab and move the object, its moves shared with the room: a networked
        /// transform and a networked grabbable object (which brings its body and view).
        /// </summary>
        public static void MakeObjectInteractable(GameObject obj)
        {
            if (!obj.TryGetComponent<NetworkedTransform>(out _))
                obj.AddComponent<NetworkedTransform>();
            if (!obj.TryGetComponent<InteractableObject>(out _))
                obj.AddComponent<InteractableObject>();
        }
    }
}
