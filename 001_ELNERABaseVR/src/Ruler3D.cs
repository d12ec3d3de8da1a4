/*
 * A two-handle measuring ruler taken from a pool. Handles are activated in order. Once both are
 * active, the ruler positions itself at the first handle facing the second, draws a line between
 * them and shows their distance as text that turns to face the main camera. It is InUse from spawn
 * until Release, so erasing and clearing skip it while it is being placed, and disposal returns
 * both handles to an inactive state.
 */
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(LineRenderer))]
    [ExecuteInEditMode]
    public class Ruler3D : PoolableObject, IPaintObject3D
    {
        public string Id { get; set; }
        public bool InUse { get; set; }

        public int CurrentHandle
        {
            get
            {
                // Scans from the highest index down, so the result is the last active handle, or
                // -1 when none is active.
                for (int i = MaxHandles - 1; i >= 0; i--)
                {
                    var h = GetHandle(i);
                    if (h.Active)
                        return i;
                }
                return -1;
            }
        }

        public bool IsLastHandle => CurrentHandle == MaxHandles - 1;

        private int MaxHandles => 2;

        [SerializeField] private RulerHandle _handle1, _handle2;
        [SerializeField] private TextMeshPro _measureText;

        private Transform _textTransform;
        private LineRenderer _lineRender;
        private Transform _cameraTransform;

        private void Awake()
        {
            _lineRender = GetComponent<LineRenderer>();
            _textTransform = _measureText.transform;

            ResetHandles();
        }

        private void Start()
        {
            _cameraTransform = Camera.main.transform;
        }

        private void SetRenderEnabled(bool value)
        {
            _lineRender.enabled = _measureText.enabled = value;
        }

        private RulerHandle GetHandle(int index)
        {
            // Any index other than 0 maps to the second handle.
            return index == 0 ? _handle1 : _handle2;
        }

        public RulerHandle GetCurrentHandle()
        {
            return GetHandle(CurrentHandle);
        }

        public RulerHandle GetNewHandle()
        {
            int index = CurrentHandle + 1;
            var handle = GetHandle(index);
            handle.Active = true;

            // The line and text appear only once a second handle exists, since a single point has
            // nothing to measure.
            if (index >= 1)
            {
                SetRenderEnabled(true);
            }

            return handle;
        }

        private void Update()
        {
            // Skips all layout until both handles are active.
            if (CurrentHandle < 1)
                return;

            var p1 = _handle1.Position;
            var p2 = _handle2.Position;

            // Rotation
            var dir = p2 - p1;

            Transform.position = p1;
            Transform.rotation = Quaternion.LookRotation(dir, Vector3.up);

            // Distance
            if (_handle1.HasChanged || _handle2.HasChanged)
            {
                // Text and line are rebuilt only on frames where a handle's transform changed;
                // handles 1.234 apart show as "1.23m".
                float distance = Vector3.Distance(p1, p2);

                string distanceText = $"{distance:F2}m";

                _measureText.text = distanceText;

                var newPos = _textTransform.localPosition;
                // Centers the text between the handles on the ruler's local x and z while keeping
                // the text's own local height.
                var midPoint = Transform.InverseTransformPoint((p1 + p2) / 2f);
                newPos.x = midPoint.x;
                newPos.z = midPoint.z;
                _textTransform.localPosition = newPos;

                _lineRender.SetPosition(0, transform.InverseTransformPoint(p1));
                _lineRender.SetPosition(1, transform.InverseTransformPoint(p2));

                // Unity never clears hasChanged on its own, so resetting it here makes the next
                // change detectable.
                _handle1.HasChanged = _handle2.HasChanged = false;
            }

            // Make text face camera
            var up = _cameraTransform.position - _textTransform.position;
            // Flattening to the horizontal keeps the text upright, and looking along the negated
            // vector turns its readable face toward the camera.
            up.y = 0;

            _textTransform.rotation = Quaternion.LookRotation(-up, Vector3.up);
        }

        public bool Hit(Collider target)
        {
            var start = _handle1.Position;
            var direction = _handle2.Position - start;

            float maxDistance = direction.magnitude;

            // Tests whether the target collider crosses the segment between the handles, casting
            // from the first handle for the length of that segment.
            return target.Raycast(new Ray(start, direction.normalized), out _, maxDistance);
        }

        public void Release()
        {
            InUse = false;
        }

        public void Delete()
        {
            Dispose();
        }

        public override void OnSpawned()
        {
            // Marked in use on spawn so the eraser and the canvas Clear leave the ruler alone
            // until Release.
            InUse = true;
        }

        private void ResetHandles()
        {
            SetRenderEnabled(false);

            for (int i = 0; i < MaxHandles; i++)
            {
                var h = GetHandle(i);
                h.Active = false;
                // Handles are reparented to the ruler and moved to the world origin, ready for
                // reuse.
                h.Parent = transform;
                h.Position = Vector3.zero;
            }
        }

        public override void OnDispose()
        {
            ResetHandles();
        }
    }
}
