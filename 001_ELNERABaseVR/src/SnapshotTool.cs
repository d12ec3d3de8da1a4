/*
 * Lets a held tool take photos and zoom its camera. Pressing Action reserves a snapshot id and
 * asks every client, through a buffered RPC, to render a snapshot under that id from the shooter's
 * camera pose. The injected screen then shows that id locally. Zoom comes from a trackpad swipe or
 * the thumbstick, and SetZoom keeps the slider in step with it.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.BaseVR
{
    public class SnapshotTool : Tool
    {
        public SnapshotCamera Camera;
        public float ZoomSpeed = .5f;
        public Slider SnapshotSlider;

        private Transform CameraTransform => Camera.transform;

        // Dependency
        private CanvasScreen _screen;
        private SnapshotMediaSource _mediaSource;

        [Inject]
        public void Constructor(CanvasScreen screen, MediaManager manager)
        {
            _screen = screen;
            // The cast throws if the manager returns another type for this ID.
            _mediaSource = (SnapshotMediaSource) manager.GetMediaSource(SnapshotMediaSource.ID);
        }

        protected override void Start()
        {
            base.Start();

            SnapshotSlider.minValue = 0;
            SnapshotSlider.maxValue = 1;
            SnapshotSlider.value = Camera.Zoom;

            // Hands the base class a getter and a setter for the zoom value.
            Sync(() => Camera.Zoom, zoom => { Camera.Zoom = zoom; });
        }

        protected override void ToolUpdate()
        {
            if (Controller.GetButton(ButtonId.Action).Down)
            {
                var id = _mediaSource.GetAvailableId();
                // AllBuffered also delivers the call to clients that join later, so each one
                // builds the same snapshot under the same id.
                RPC(nameof(RPC_TakeSnapshot), RpcTarget.AllBuffered, CameraTransform.position, CameraTransform.rotation, id);
                _screen.PlayMedia(_mediaSource.Id, id);
                Controller.TriggerHaptics(HapticsProfile.Med);
            }

            // Zoom in out functionality
            var trackpadButton = Controller.GetButton(ButtonId.Trackpad);
            var trackpadTouch = Controller.GetButton(ButtonId.TrackpadTouch);

            // Trackpad zoom needs a held touch without a click and skips the frame the touch
            // begins; the swipe's y delta times ZoomSpeed is added to the zoom.
            if (!trackpadButton.Pressed && !trackpadTouch.Down && trackpadTouch.Pressed)
            {
                var zoom = Camera.Zoom + Controller.GetVectorAxis(VectorAxisId.Trackpad).Delta.y * ZoomSpeed;
                SetZoom(zoom);
            }
            else
            {
                var thumbstickValue = Controller.GetButton(ButtonId.Thumbstick);
                
                if (!thumbstickValue.Pressed && !thumbstickValue.Up)
                {
                    // The change scales with frame time: with the stick at y = 1, a 0.02 s frame
                    // and ZoomSpeed 0.5, zoom rises by 0.04 that frame.
                    var zoomTick = Controller.GetVectorAxis(VectorAxisId.Thumbstick).Value.y * Time.deltaTime * 4 * ZoomSpeed;
                    SetZoom(Camera.Zoom + zoomTick);
                }
            }
        }

        private void SetZoom(float zoom)
        {
            Camera.Zoom = zoom;
            SnapshotSlider.value = Camera.Zoom;
        }

        [PunRPC]
        private void RPC_TakeSnapshot(Vector3 position, Quaternion rotation, string snapshotId)
        {
            // The camera moves to the sender's pose only for the capture and is then put back, so
            // the local holder's view is unchanged.
            var oldPosition = CameraTransform.position;
            var oldRotation = CameraTransform.rotation;
            
            Camera.Transform(position, rotation);
            var snapshot = Camera.TakeSnapshot();
            Camera.Transform(oldPosition, oldRotation);
            
            _mediaSource.AddSnapshot(snapshotId, snapshot);
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            // This is set on both show and hide.
            HandClipSource.StateEnum = HandState.CameraGrip;
            
            if (active)
            {
                Camera.Show();
                return;
            }

            Camera.Hide();
        }
    }
}
