using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// The input module that lets one VR pointer at a time drive the UI: a pointer takes it with
    /// Enable and gives it back with Disable.
    /// </summary>
    public class VRInputModule : MonoBehaviour
    {
        public static VRInputModule Instance { get; private set; }

        public IVRPointer Pointer { get; private set; }

        private void Awake() => Instance = this;

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void Enable(IVRPointer pointer) => Pointer = pointer;

        public void Disable() => Pointer = null;
    }
}
