using ELNERA.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A frame camera that moves a navigation camera: the camera tweens to the framed pose, and
    /// its centre of interest ends at the focus distance in front of it.
    /// </summary>
    public abstract class NavigationCameraFrame : FrameCamera
    {
        protected abstract NavigationCamera Camera { get; }

        /// <summary>
        /// The camera takes the hotspot's pose. Spacing apart applies to several viewers; the
        /// one navigation camera has no one to keep its distance from.
        /// </summary>
        public override void Teleport(Hotspot hotspot, float time, float distance, bool spaced)
        {
            Camera.TweenTo(hotspot.GetPosition(), hotspot.GetRotation(), time, distance);
        }

        protected override void InternalSetTarget(Transform target, Vector3 pos, Vector3 forward, float time, float distance)
        {
            Camera.TweenTo(pos, Quaternion.LookRotation(forward), time, distance);
        }
    }
}
