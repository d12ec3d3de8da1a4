// Stand-in for UnityEngine.XR.XRSettings: XR turns on only with an active XR loader, and none can
// start here (no headset), so it stays off.
using UnityEngine.XR.Management;

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        private static bool _enabled;

        public static bool enabled
        {
            get => _enabled;
            set => _enabled = value && XRGeneralSettings.Instance.Manager.activeLoader != null;
        }

        public static bool isDeviceActive => enabled;
    }
}
