/*
 * Aims and reports teleports from the object this component sits on. While enabled, each frame it
 * casts either a straight line, when the aim angle lies above MaxAngle and up to 90, or a sampled
 * ballistic arc. It records whether the first hit can be teleported to and which TeleportPoint, if
 * any, that hit belongs to. The trail and destination gizmo are updated from that state. Teleport
 * then raises OnTeleportToPoint for a point, or OnTeleport with the hit position; nothing here
 * moves the player.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class Teleporter : MonoBehaviour
    {
        [Header("Ballistics"), SerializeField]
        private float _projectileVelocity = 2;
        public float ProjectileGravity = 9.81f;
        public float MaxDistance = 5;
        public float MaxAngle = 60;
        public float MinVelocity = 2;
        public float MaxVelocity = 20;

        public float ProjectileVelocity
        {
            get => _projectileVelocity;
            // The value is clamped on set: with the defaults, 25 becomes 20 and 1 becomes 2.
            set => _projectileVelocity = Mathf.Clamp(value, MinVelocity, MaxVelocity);
        }

        [Header("Raycasting")]
        public int Steps = 100;
        public int RaycastStep = 4;

        [Header("Visuals")] public TrailDestinationGizmo DestinationGizmo;
        public TeleporterTrail Trail;
        public LayerMask RaycastMask;

        public bool Enabled { get; private set; }

        private Vector3[] _positions;

        private TeleportPoint _point;
        private bool _canTeleport;
        private Vector3 _hitPoint;

        public System.Action<Vector3> OnTeleport;
        public System.Action<Quaternion> OnTeleportRotation;
        public System.Action<TeleportPoint> OnTeleportToPoint;
        public System.Action<TeleportPoint> OnEnterTeleportPoint;
        
        private void Awake()
        {
            // The array is sized once from Steps; the straight cast writes indices 0 and 1, so
            // Steps must be at least 2.
            _positions = new Vector3[Steps];
            DestinationGizmo.Hide();
        }

        private void Update()
        {
            if (Enabled)
            {
                Raycasts(transform);
            }
        }

        public void Enable()
        {
            if (!Enabled)
            {
                if (!Trail.IsVisible)
                {
                    Trail.Show();
                }

                Trail.SetColor(Color.green);
                Enabled = true;
            }
        }

        public void Disable()
        {
            if (Enabled)
            {
                if (Trail.IsVisible)
                {
                    Trail.Hide();
                }

                DestinationGizmo.Hide();
                Enabled = false;
            }
        }

        public void Teleport()
        {
            // A TeleportPoint takes priority over a plain hit position.
            if (_point)
            {
                OnTeleportToPoint?.Invoke(_point);
            }
            else if (_canTeleport)
            {
                OnTeleport?.Invoke(_hitPoint);
            }
        }

        public void TeleportRotation(Quaternion rotation) 
        {
            OnTeleportRotation?.Invoke(rotation);
        }

        private void Raycasts(Transform raycaster)
        {
            var angle = GetAngle(raycaster);
            
            // Example: with MaxAngle 60, an angle of 75 takes the straight line and an angle of 45
            // takes the arc.
            if (angle > MaxAngle && angle <= 90)
            {
                DoLinearRaycast(raycaster);
            }
            else
            {
                DoTrailRaycast(raycaster);
            }
        }

        private void DoLinearRaycast(Transform controller)
        {
            var start = controller.position;
            var end = controller.TransformPoint(Vector3.forward * MaxDistance);

            var didHit = Physics.Linecast(start, end, out var hit, RaycastMask);
            var canTeleport = false;

            if (didHit)
            {
                // On a miss the active point is cleared below, as the trail raycast does.
                canTeleport = ProcessHit(hit, out var point);
                CheckTeleportPoint(point);
                
                end = hit.point;
            }
            else
            {
                CheckTeleportPoint(null);
            }

            _canTeleport = canTeleport;
            _positions[0] = start;
            _positions[1] = end;
            // The count passed to SetPoints is how many leading entries of _positions the trail
            // draws.
            SetPoints(2);
            UpdateVisuals();
        }

        private void SetPoints(int last)
        {
            Trail.SetPoints(_positions, last);
        }

        private void DoTrailRaycast(Transform controller)
        {
            // Points are spaced MaxDistance / Steps apart horizontally: with 5 and 100 they sit
            // 0.05 apart, from 0 to 4.95.
            for (var i = 0; i < Steps; i++)
            {
                var offset = MaxDistance / Steps;
                var x = i * offset;
                var pos = GetPositionAtX(x, controller);
                _positions[i] = pos;
            }

            var crossIndex = -1;
            var hit = false;
            var canTeleport = false;
            TeleportPoint point = null;

            // The arc is checked in chunks of RaycastStep points, with one linecast per chunk,
            // stopping at the first chunk that hits.
            for (var i = RaycastStep; i < _positions.Length; i += RaycastStep)
            {
                var start = _positions[i - RaycastStep];
                var end = _positions[i];
                crossIndex = i;

                if (Physics.Linecast(start, end, out var hitInfo, RaycastMask))
                {
                    hit = true;
                    canTeleport = ProcessHit(hitInfo, out point);
                    break;
                }
            }
            
            CheckTeleportPoint(point);
            _canTeleport = canTeleport;
            UpdateVisuals();

            if (hit)
            {
                // The point after the hit chunk's start is replaced by the gizmo position and the
                // trail stops there: with RaycastStep 4 and a hit in chunk 4–8, index 5 is
                // replaced and six points are drawn.
                _positions[crossIndex - RaycastStep + 1] = DestinationGizmo.Position;
                SetPoints(crossIndex - RaycastStep + 2);
            }
            else
            {
                SetPoints(_positions.Length);
            }
        }

        private bool ProcessHit(RaycastHit hit, out TeleportPoint point)
        {
            point = hit.transform.GetComponentInParent<TeleportPoint>();

            _hitPoint = hit.point;
            DestinationGizmo.SetPosition(hit.point + hit.normal * 0.01f);
            DestinationGizmo.SetNormal(hit.normal);

            // Teleport is allowed onto any TeleportPoint, found on the hit object or a parent, or
            // onto any collider without the DontTeleport tag.
            return point || !hit.collider.MatchTag(Tags.DontTeleport);
        }

        private void UpdateVisuals()
        {
            // The gizmo stays hidden over a TeleportPoint as well as on an invalid hit.
            if (!_canTeleport || _point)
            {
                if (DestinationGizmo.IsVisible)
                {
                    DestinationGizmo.Hide();
                }
            }
            else
            {
                if (!DestinationGizmo.IsVisible)
                {
                    DestinationGizmo.Show();
                }
            }

            Trail.SetValidHit(_canTeleport);
            Trail.SetAnimate(_canTeleport);
        }

        private void CheckTeleportPoint(TeleportPoint point)
        {
            if (point != null)
            {
                point.SetHighlighted(true);
                
                // The point is highlighted every frame it is aimed at, but the enter event fires
                // only when it differs from the previous frame's point.
                if (point != _point) OnEnterTeleportPoint?.Invoke(point);
            }

            _point = point;
        }

        private Vector3 GetPositionAtX(float x, Transform controller)
        {
            var angle = GetAngle(controller) * Mathf.Deg2Rad;
            var y = HeightAtX(x, angle, ProjectileGravity, ProjectileVelocity);

            // Only the yaw is kept, so the arc lies in a vertical plane along the controller's
            // heading and starts at the trail's position, with x running forward and y up.
            var euler = controller.eulerAngles;
            euler.z = 0;
            euler.x = 0;

            var matrix = Matrix4x4.TRS(Trail.transform.position, Quaternion.Euler(euler), Vector3.one);
            return matrix.MultiplyPoint(new Vector3(0, y, x));
        }

        private float GetAngle(Transform controller)
        {
            // This is the pitch read after a 180 degree turn about x, as Unity's euler x in the 0
            // to 360 range.
            return (controller.rotation * Quaternion.Euler(180, 0, 0)).eulerAngles.x;
        }

        /// <summary>
        /// https://physics.info/projectile/
        /// x is horizontal, tan(angle), y is vertical
        /// </summary>
        private float HeightAtX(float x, float angle, float gravity, float velocity)
        {
            // Projectile height is y = x tan θ − g x² / (2 (v cos θ)²): with x 1, θ 45°, g 9.81
            // and v 2, a is 1, b is 9.81 and c is 4, so y is about −1.45.
            var a = x * Mathf.Tan(angle);
            var b = gravity * Mathf.Pow(x, 2);
            var c = 2 * Mathf.Pow(velocity * Mathf.Cos(angle), 2);
            return a - b / c;
        }
    }
}
