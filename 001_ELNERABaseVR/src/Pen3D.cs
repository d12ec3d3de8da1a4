/*
 * Draws networked 3D strokes. Each frame the pen raycasts onto drawable surfaces to find a tip
 * position and rotation, on every client, so remote pens follow too. The owner starts a stroke on
 * action press, registers it in the canvas under a new GUID and tells other clients, which create
 * their copy after a delay matched to transform interpolation. While drawing, points are added
 * once the tip has moved far enough, and batches of points are sent when the stroke overflows and
 * on release. Brush tag, color and thickness are set through buffered RPCs.
 */
using System;
using System.Collections;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    public class Pen3D : PaintTool3D
    {
        public int MaxPointsPerStroke = 500;
        public float VertexDistanceWidthProportion = 0.33f;
        public HapticsProfile StrokeHaptics = HapticsProfile.Weak;

        public PenModel PenModel;

        public Transform PenRaycaster,
            PenTip;

        public Transform OriginalTipPos;

        public float RayLength = 0.125f,
            MinThickness = 0.01f,
            MaxThickness = 0.2f,
            Thickness = 0.05f;

        public LayerMask DrawableLayer;

        private Vector3 _pos;
        private Quaternion _rot;
        private Stroke3D _stroke;
        private bool _selfActive;

        private Vector3 _relativeHandPosition;

        [Inject] private StrokePoolService _strokePool;

        public string DefaultBrushTag = "Chalk";

        [SerializeField] private Color _color = Color.white;

        private string _brushPoolTag;

        /// <summary>
        /// Index of the first trail point not yet sent to other clients.
        /// </summary>
        private int _lastPointSentIndex;

        public override HandState HandClip => HandState.PenGrip;
        public override Paint3DToolId Id => Paint3DToolId.PEN;

        /// <summary>
        /// Maps Thickness onto 0..1 over the allowed range; the defaults give (0.05 - 0.01) / (0.2
        /// - 0.01), about 0.21.
        /// </summary>
        public float NormThickness => Mathf.InverseLerp(MinThickness, MaxThickness, Thickness);

        public bool IsDrawing => _stroke != null;

        private string CurrentStrokeId => _stroke?.Id;

        private void Awake()
        {
            // Stores the hand's offset in the pen's local space so RPC_SetActive can put the hand
            // back onto the pen at the same grip.
            _relativeHandPosition = PenModel.transform
                .InverseTransformPoint(ActionController.HandModel.transform.position);
            // Called directly rather than sent, so each client starts with the default brush tag
            // without a network message.
            RPC_SetStroke(DefaultBrushTag);
        }

        protected override void Start()
        {
            base.Start();
            // Hides the pen locally at startup; _selfActive stays false until an activation RPC
            // arrives.
            RPC_SetActive(false);
        }

        protected override void Update()
        {
            base.Update();

            // _selfActive is set by RPC_SetActive on every client, unlike IsActive, which only the
            // caller sets.
            if (!_selfActive)
                return;

            // Must always update position, for remote player
            var hit = UpdatePositionAndRotation();

            bool pressing = false;

            if (IsOwner)
            {
                var action = ActionController.GetButton(ButtonId.Action);

                // A press starts a stroke and a release ends it; the touchpad or thumbstick can
                // change thickness only while no stroke is in progress, so each stroke keeps one
                // width.
                if (!IsDrawing && action.Down)
                {
                    RemoteCreateStroke();
                }
                else if (IsDrawing && action.Up)
                {
                    RemoteStopStroke();
                }
                else if (!IsDrawing)
                {
                    UpdateThicknessUsingTouchpad();
                    UpdateThicknessUsingThumbstick();
                }

                pressing = action.Pressed;
            }

            // Remote clients extend their copy whenever a stroke exists, while the owner extends
            // it only while the button is held.
            if (IsDrawing && (!IsOwner || pressing))
                UpdateStroke(hit);
        }

        private void RemoteCreateStroke()
        {
            string newId = CreateStroke();

            // The stroke is created locally first so the owner draws without waiting; other
            // clients get the same id, which keys the later point and stop messages.
            RPC(nameof(RPC_CreateStroke), RpcTarget.Others, newId, _brushPoolTag, _color, Thickness);
        }

        private void RemoteStopStroke()
        {
            // Remaining points are sent before the stop message so remote clients have the full
            // trail when they flush it.
            AddRemotePoints();
            RPC(nameof(RPC_StopStroke), RpcTarget.Others, CurrentStrokeId);
            
            _lastPointSentIndex = 0;
            // Clearing InUse lets the eraser and the canvas Clear delete the finished stroke.
            _stroke.InUse = false;
            
            _stroke = null;
        }

        private void AddRemotePoints()
        {
            var trail = _stroke.Trail;
            // The newest point is held back: with 10 points and nothing sent, indices 0 to 8 go
            // out and the next batch starts at 9; if there are 15 points by then, indices 9 to 13
            // go out.
            var lastIndex = trail.Points.Count - 1;
            var count = lastIndex - _lastPointSentIndex;
            
            var pointsCopy = trail.Points.GetRange(_lastPointSentIndex, count).ToArray();
            var normalsCopy = trail.Normals.GetRange(_lastPointSentIndex, count).ToArray();

            RPC(nameof(RPC_SetStrokePoints), RpcTarget.Others, CurrentStrokeId, pointsCopy, normalsCopy);

            _lastPointSentIndex = lastIndex;
        }

        private void UpdateThicknessUsingTouchpad()
        {
            var trackPad = ActionController.GetButton(ButtonId.Trackpad);
            var touch = ActionController.GetButton(ButtonId.TrackpadTouch);
            var trackPadAxis = ActionController.GetVectorAxis(VectorAxisId.Trackpad);

            // Acts only while the pad is touched but not clicked, and skips the frame on which the
            // touch begins.
            if (!trackPad.Pressed && touch && !touch.Down)
            {
                // A Delta.y of 1 adds 0.05 to Thickness.
                float delta = trackPadAxis.Delta.y * 0.05f;
                UpdateThickness(delta);
            }
        }

        private void UpdateThicknessUsingThumbstick()
        {
            var thumbstick = ActionController.GetButton(ButtonId.Thumbstick);
            var thumbstickAxis = ActionController.GetVectorAxis(VectorAxisId.Thumbstick);

            if (!thumbstick.Pressed && !thumbstick.Up)
            {
                // Rate-based: full upward deflection of 1 adds 0.2 per second, which covers about
                // the whole default 0.01 to 0.2 range in one second.
                float delta = thumbstickAxis.Value.y * Time.deltaTime * 0.2f;
                UpdateThickness(delta);
            }
        }

        private void UpdateThickness(float delta)
        {
            // Skips a zero change so idle input neither buzzes the controller nor sends an RPC.
            if (Mathf.Abs(delta) <= 0)
                return;

            float newThickness = Mathf.Clamp(Thickness + delta, MinThickness, MaxThickness);

            ActionController.TriggerHaptics(StrokeHaptics);

            SetStrokeThickness(newThickness);
        }

        public void SetBrush(string poolTag)
        {
            RPC(nameof(RPC_SetStroke), RpcTarget.AllBuffered, poolTag);
        }

        public void SetColor(Color color)
        {
            RPC(nameof(RPC_SetColor), RpcTarget.AllBuffered, color);
        }

        public void SetStrokeThickness(float thickness)
        {
            // Only the owner broadcasts, and the call is buffered so late joiners get the current
            // width.
            if (IsOwner)
                RPC(nameof(RPC_SetStrokeThickness), RpcTarget.AllBuffered, thickness);
        }

        private bool UpdatePositionAndRotation()
        {
            // Looks along the raycaster's forward axis for a drawable surface within RayLength.
            var hit = Physics.Raycast(PenRaycaster.position, PenRaycaster.forward,
                out var raycastHit, RayLength, DrawableLayer);

            // Tip alignment
            var localPosition = OriginalTipPos.InverseTransformPoint(raycastHit.point);

            // A hit point at or behind the tip's rest position along its forward axis means the
            // pen would pass into the surface, so the model's tip is held on the hit point;
            // otherwise the tip returns to rest. raycastHit.point is used only when hit is true.
            if (hit && localPosition.z <= 0)
            {
                PenModel.ConstrainTipPosition(raycastHit.point);
            }
            else
            {
                PenModel.ResetPosition();
            }

            // On a hit, the stroke point sits 0.003 above the surface along its normal and faces
            // into it; otherwise it follows the pen tip.
            _pos = hit
                ? raycastHit.point + raycastHit.normal * 0.003f
                : PenTip.position;

            _rot = hit
                ? Quaternion.FromToRotation(Vector3.forward, -raycastHit.normal)
                : PenTip.rotation;

            return hit;
        }

        private string CreateStroke()
        {
            string id = Guid.NewGuid().ToString();
            CreateStroke(id, _brushPoolTag, _color, Thickness);

            return id;
        }

        private void CreateStroke(string id, string brushPoolTag, Color color, float thickness)
        {
            // The stroke is spawned from the pool at the current tip pose, seeded with the tip
            // position as its first point, then registered in the canvas; a duplicate id makes the
            // canvas Add throw.
            _stroke = _strokePool.Spawn(brushPoolTag, _pos, _rot);
            _stroke.Id = id;
            _stroke.Thickness = thickness;
            _stroke.SetColor(color);
            _stroke.Trail.AddPoint(_pos);

            SingletonBehaviour<PaintCanvas3D>.Instance.AddObject(_stroke);
        }

        private IEnumerator ProxyWrite(string id, string brushPoolTag, Color color, float thickness, float delay)
        {
            // Delays remote creation so the stroke starts where the interpolated remote pen is at
            // the moment it appears.
            yield return new WaitForSeconds(delay);

            CreateStroke(id, brushPoolTag, color, thickness);
        }

        private void UpdateStroke(bool hitSomething)
        {
            // Squared distances avoid a square root: with Thickness 0.05 and proportion 0.33, a
            // point is added once the tip moves at least 0.0165, compared as 0.00027225.
            var newPointDistance = Vector3.SqrMagnitude(_stroke.LastPoint - _pos);
            var minDistance = _stroke.Thickness * VertexDistanceWidthProportion;
            minDistance *= minDistance;

            if (newPointDistance >= minDistance)
            {
                _stroke.AddPoint(_pos, _rot);

                if (IsOwner)
                {
                    ActionController.TriggerHaptics(hitSomething
                        ? HapticsProfile.Med
                        : HapticsProfile.Weak);
                }
            }

            // Once the stroke holds MaxPointsPerStroke points, the owner sends pending points to
            // others on every frame it updates.
            if (IsOwner && _stroke.PointCount >= MaxPointsPerStroke)
            {
                AddRemotePoints();
            }
        }

        private float CalculateDelay(PhotonMessageInfo info)
        {
            double now = PhotonNetwork.Time;
            double sentTime = info.SentServerTime;

            float interpolation = ActionController.NetTransform.Interpolation;

            float elapsed = (float)(now - sentTime);

            // Waits out whatever part of the interpolation window the transit did not use:
            // interpolation 0.1 with 0.04 elapsed gives 0.06, and a message older than the window
            // gives a negative value.
            float delay = interpolation - elapsed;
            return delay;
        }

        private void WaitStroke(string id, Action<Stroke3D> onReady)
        {
            StartCoroutine(WaitForStroke(id, onReady));
        }

        private IEnumerator WaitForStroke(string id, Action<Stroke3D> onReady)
        {
            // Polls each frame because point and stop messages can arrive before ProxyWrite has
            // created the stroke after its delay; the cast throws if an object of another type
            // holds the id.
            while (!SingletonBehaviour<PaintCanvas3D>.Instance.Objects.ContainsKey(id))
            {
                yield return null;
            }

            onReady((Stroke3D)SingletonBehaviour<PaintCanvas3D>.Instance.Objects[id]);
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            _selfActive = active;

            if (active)
            {
                PenModel.gameObject.SetActive(true);

                // Position hand over pen
                ActionController.HandModel.SetParent(PenModel.transform);
                ActionController.HandModel.transform.localPosition = _relativeHandPosition;
            }
            else
            {
                // The owner ends an ongoing stroke first so others receive its final points and
                // the stroke becomes erasable.
                if (IsOwner && IsDrawing)
                {
                    RemoteStopStroke();
                }

                ActionController.HandModel.ResetParent(true);

                PenModel.gameObject.SetActive(false);
            }
        }

        [PunRPC]
        private void RPC_CreateStroke(string id, string brushPoolTag, Color color, float thickness,
            PhotonMessageInfo info)
        {
            float delay = CalculateDelay(info);

            StartCoroutine(ProxyWrite(id, brushPoolTag, color, thickness, delay));
        }

        [PunRPC]
        private void RPC_SetStrokePoints(string id, Vector3[] pointsList, Vector3[] normalsList)
        {
            WaitStroke(id, (targetStroke) =>
            {
                targetStroke.AddPointsToBuffer(pointsList, normalsList);
            });
        }

        [PunRPC]
        private void RPC_SetStroke(string poolTag)
        {
            _brushPoolTag = poolTag;
        }

        [PunRPC]
        private void RPC_SetColor(Color color)
        {
            _color = color;
            PenModel.SetColor(color);
        }

        [PunRPC]
        private void RPC_StopStroke(string id)
        {
            WaitStroke(id, (targetStroke) =>
            {
                // Flushes the received points into the remote stroke and clears _stroke if it
                // matches, which stops UpdateStroke from extending it.
                targetStroke.SetToBuffer();
                if (targetStroke == _stroke)
                {
                    _stroke = null;
                }

                targetStroke.InUse=false;
            });
        }

        [PunRPC]
        private void RPC_SetStrokeThickness(float thickness)
        {
            Thickness = thickness;
            // The pen model receives the 0..1 value, not the raw width.
            PenModel.SetNormalizedThickness(NormThickness);
        }

        private void OnDrawGizmosSelected()
        {
            // Editor-only aid that shows the ray used for surface detection.
            Debug.DrawRay(PenRaycaster.position,
                PenRaycaster.forward * RayLength, Color.yellow);
        }
    }
}
