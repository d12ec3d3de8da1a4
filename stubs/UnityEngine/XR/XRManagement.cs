// Stand-in for XR Plug-in Management (UnityEngine.XR.Management): no XR loader is configured or can
// start here, so the active loader stays null.
using System.Collections;

namespace UnityEngine.XR.Management
{
    public abstract partial class XRLoader : ScriptableObject { }

    public partial class XRManagerSettings : ScriptableObject
    {
        public XRLoader activeLoader { get; private set; }
        public bool isInitializationComplete { get; private set; }

        /// <summary>Tries each loader; there are none here, so none becomes active.</summary>
        public IEnumerator InitializeLoader()
        {
            Debug.LogWarning("XR Management: no XR loader could be initialized (no headset).");
            activeLoader = null;
            isInitializationComplete = false;
            yield break;
        }

        public void StartSubsystems() { }
        public void StopSubsystems() { }

        public void DeinitializeLoader()
        {
            activeLoader = null;
            isInitializationComplete = false;
        }
    }

    public partial class XRGeneralSettings : ScriptableObject
    {
        private static XRGeneralSettings _instance;

        public static XRGeneralSettings Instance => _instance != null ? _instance : _instance = CreateInstance<XRGeneralSettings>();

        private XRManagerSettings _manager;
        public XRManagerSettings Manager => _manager != null ? _manager : _manager = CreateInstance<XRManagerSettings>();
    }
}
