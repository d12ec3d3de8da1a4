/*
 * VR player rig that connects its two teleporters to a faded teleport and moves the rig so the
 * camera, not the rig origin, lands at the target. DoTeleport fades out, waits half the given
 * time, rotates and moves the rig, fades back in and waits the other half. Rotation and position
 * are both corrected by the eye's offset inside the rig so the view ends up where requested.
 */
using System;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class VRPlayer : PlayerController
    {
        public VRController LeftController;
        public VRController RightController;
        public Teleporter TeleporterL;
        public Teleporter TeleporterR;
        
        public UserMenu UserMenu;

        public PlayerPropsManager PropsManager { get; private set; }

        [SerializeField] private ScreenFader _fader;
        
        private Coroutine _teleportRoutine;
        
        protected override void Start()
        {
            base.Start();

            PropsManager = GetComponent<PlayerPropsManager>();
            
            // Only the owning client hooks up teleporters; other copies never start a teleport
            // through them.
            if (IsOwner)
            {
                AssignTeleporterEvents(TeleporterL);
                AssignTeleporterEvents(TeleporterR);
            }
        }

        private void AssignTeleporterEvents(Teleporter teleporter)
        {
            teleporter.OnTeleport += async pos => await DoTeleport(pos);
            teleporter.OnTeleportToPoint += async point => await DoTeleport(point.GetPosition(), point.GetRotation(), point.Mode, point.FocusDistance);
            teleporter.OnTeleportRotation += async rot =>
            {
                // A rotation-only teleport keeps the eye's current position and uses
                // PositionRotation so its height is kept as well.
                await DoTeleport(EyeTransform.position, rot, CameraPoseMode.PositionRotation, 1f);
            };
        }

        public override async UniTask DoTeleport(Vector3 position,
            Quaternion rotation,
            float time,
            CameraPoseMode mode = CameraPoseMode.Floor,
            float distance = 1)
        {
            float halfTime = time * 0.5f;
            // The fade is a fixed 0.25 s whatever time is; e.g. time 1 gives 0.5 s before the move
            // and 0.5 s after.
            var fadeDuration = 0.25f;
            _fader.FadeOut(fadeDuration);
            await UniTask.Delay(TimeSpan.FromSeconds(halfTime));
            
            // Rotation must come first because the eye offset measured in PositionPlayer changes
            // once the rig turns.
            RotatePlayer(rotation);
            PositionPlayer(position, mode);
            
            _fader.FadeIn(fadeDuration);
            await UniTask.Delay(TimeSpan.FromSeconds(halfTime));
        }

        private void RotatePlayer(Quaternion rotation)
        {
            var eulers = rotation.eulerAngles;
            eulers.x = eulers.z = 0;
            // Subtracting the eye's local yaw makes the head face the requested yaw; e.g. target
            // 90° with the head turned 30° in the rig gives rig yaw 60°.
            eulers.y -= EyeTransform.localEulerAngles.y;
            
            rotation = Quaternion.Euler(eulers);
            transform.rotation = rotation;
        }

        private void PositionPlayer(Vector3 position, CameraPoseMode mode)
        {
            // E.g. with the eye 0.3 m along x from the rig origin, target x 5 puts the rig at x
            // 4.7 so the eye lands at 5.
            var localSpace = this.EyeTransform.position - transform.position;
            position.x -= localSpace.x;
            position.z -= localSpace.z;

            // Only PositionRotation also removes the eye height, putting the eye itself at the
            // target y; other modes put the rig origin there.
            if (mode == CameraPoseMode.PositionRotation)
            {
                position.y -= localSpace.y;
            }

            transform.position = position;
        }
    }
}
