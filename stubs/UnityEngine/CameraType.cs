// Stand-in for UnityEngine.CameraType, Camera.cameraType and Camera.cameraToWorldMatrix.
namespace UnityEngine
{
    public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }

    public partial class Camera
    {
        public CameraType cameraType { get; set; } = CameraType.Game;

        /// <summary>Camera space (looking down -z) to world space: the inverse of worldToCameraMatrix.</summary>
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
    }
}
