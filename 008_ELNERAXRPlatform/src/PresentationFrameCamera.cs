using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// The presentation's frame camera: the animation's hotspot and frame-target clips move the local
    /// player. A hotspot takes the player to its pose; spaced, the room's other players follow and
    /// stand spaced around it, as the location panel sends them. A framed target puts the player's eye
    /// at the framed pose, looking along it.
    /// </summary>
    public class PresentationFrameCamera : FrameCamera
    {
        [Inject] private MeetingController _meeting;

        public override async void Teleport(Hotspot hotspot, float time, float distance, bool spaced)
        {
            await PlayerController.Owner.DoTeleport(hotspot.GetPosition(), hotspot.GetRotation(), time, hotspot.Mode, distance);
            if (spaced) _meeting.RemoteTeleport(null, true);
        }

        protected override void InternalSetTarget(Transform target, Vector3 pos, Vector3 forward, float time, float distance)
        {
            PlayerController.Owner.DoTeleport(pos, Quaternion.LookRotation(forward), time, CameraPoseMode.PositionRotation, distance).Forget();
        }
    }
}
