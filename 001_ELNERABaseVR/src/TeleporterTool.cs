/*
 * Teleport tool bound to a controller. While it is the owner's active tool, holding the action
 * button aims and releasing it teleports. Trackpad or thumbstick input adjusts arc velocity while
 * aiming and snap-turns by 45° otherwise. Aiming is switched through an RPC to all clients so
 * every copy of the Teleporter shows the same trail, and velocity is registered with Sync.
 * Activation switches teleport points for the owner and updates the controller icon and adapter
 * model.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    public class TeleporterTool : Tool
    {
        public Teleporter Teleporter;

        [SerializeField]
        private Texture2D _controllerIcon;

        [SerializeField]
        private GameObject _adapterModel;

        #region Dependency

        [Inject]
        private Camera _eye;

        #endregion

        protected override void Start()
        {
            base.Start();

            Sync(() => Teleporter.ProjectileVelocity, vel => { Teleporter.ProjectileVelocity = vel; });

            if (IsOwner)
            {
                // Only the owner subscribes, so haptics fire only on the owning client's
                // controller.
                Teleporter.OnEnterTeleportPoint += point =>
                {
                    Controller.TriggerHaptics(HapticsProfile.Strong);
                };
            }
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            // Only enter if onwer, be sure to check IsOwner and not IsMine
            if (IsOwner)
            {
                HandClipSource.StateEnum = HandState.ControllerGrip;
                EnablePoints(active);
            }

            // Runs on every client, unlike the owner-only block above.
            if (active)
            {
                Hand.SetControllerIcon(_controllerIcon);
            }
            else
            {
                Teleporter.Disable();
            }

            _adapterModel.SetActive(active);
        }

        protected override void ToolUpdate()
        {
            base.ToolUpdate();

            var actionBtn = Controller.GetButton(ButtonId.Action);
            var thumbstick = Controller.GetVectorAxis(VectorAxisId.Thumbstick);
            var trackpadBtn = Controller.GetButton(ButtonId.Trackpad);
            var trackpadTouch = Controller.GetButton(ButtonId.TrackpadTouch);
            var trackpad = Controller.GetVectorAxis(VectorAxisId.Trackpad);

            if (Teleporter.Enabled)
            {
                if (actionBtn.Up)
                {
                    Teleporter.Teleport();
                    // Aiming ends on release whether or not Teleport found a target.
                    EnableTeleport(false);
                }

                if (!trackpadBtn.Pressed && trackpadTouch.Pressed && !trackpadTouch.Down)
                {
                    // A pad movement of 0.5 along y adds 1 to the velocity before the Teleporter
                    // clamps it.
                    var vel = Teleporter.ProjectileVelocity + trackpad.Delta.y * 2;
                    Teleporter.ProjectileVelocity = vel;
                }

                // Full stick tilt changes velocity by 4 per second.
                Teleporter.ProjectileVelocity += thumbstick.Value.y * Time.deltaTime * 4;
            }
            else
            {
                if (actionBtn.Down)
                {
                    EnableTeleport(true);
                }

                if (!trackpadBtn.Pressed && trackpadTouch.Pressed && !trackpadTouch.Down)
                {
                    RotateHead(trackpad.Delta.x);
                }

                var thumbstickBtn = Controller.GetButton(ButtonId.Thumbstick);
                if (!thumbstickBtn.Pressed && !thumbstickBtn.Up)
                {
                    var xValue = thumbstick.Value.x;
                    var xDelta = thumbstick.Delta.x;
                    // Check if touch action was like horizontal swipe and not crossing 8 edge
                    if (Mathf.Abs(xValue - xDelta) <= .15f)
                    {
                        RotateHead(xDelta);
                    }
                }
            }
        }

        private void RotateHead(float delta)
        {
            if (Mathf.Abs(delta) > .15f)
            {
                // Deltas of magnitude 0.15 or less are ignored. Otherwise the turn is 45° about Y
                // from the eye's current rotation: right for positive deltas, left for negative.
                var rotation = _eye.transform.rotation * Quaternion.Euler(0, 45 * Mathf.Sign(delta), 0);
                Teleporter.TeleportRotation(rotation);
            }
        }

        private void EnablePoints(bool enable)
        {
            foreach (var point in TeleportPoint.All)
            {
                point.SetActive(enable);
            }
        }

        private void EnableTeleport(bool enable)
        {
            RPC(nameof(RPC_EnableTeleport), RpcTarget.All, enable);
        }

        [PunRPC]
        private void RPC_EnableTeleport(bool enable)
        {
            if (enable)
            {
                Teleporter.Enable();
            }
            else
            {
                Teleporter.Disable();
            }
        }
    }
}
