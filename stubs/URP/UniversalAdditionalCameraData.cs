// Stand-in for the Universal Render Pipeline's per-camera data: the settings are kept on the camera; nothing renders.
namespace UnityEngine.Rendering.Universal
{
    public partial class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool allowXRRendering { get; set; } = true;
    }

    public static partial class CameraExtensions
    {
        /// <summary>The camera's URP data, added on first request as URP does.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}
