/*
 * Drives an orbit camera around a movable center of interest: the camera sits behind that point at
 * ZoomDistance along its own forward axis, and orbiting, zooming, panning, dragging and framing
 * move the point, the camera or both while keeping that relation. In orthographic mode the
 * orthographic size is derived from ZoomDistance and the field of view, and LateUpdate reapplies
 * it on mode switches. Awake must run first, because the other methods use the cached transform
 * and center.
 */
using DG.Tweening;
using ELNERA.BaseUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.Utilities
{
    [RequireComponent(typeof(Camera))]
    public class NavigationCamera : MonoBehaviour
    {
        public Camera CameraComponent { get; private set; }

        public Transform CenterOrInterest;

        public float ZoomDistance { get; private set; } = 5;

        private Sequence _tween;
        private bool _cameraWasOrthographic;

        private Transform _transform;

        protected virtual void Awake()
        {
            _transform = transform;

            if (CenterOrInterest == null)
                CenterOrInterest = new GameObject("CenterOfInterest").transform;

            CameraComponent = GetComponent<Camera>();
        }

        private void LateUpdate()
        {
            var isOrthographic = CameraComponent.orthographic;
            // The flag starts false, so a camera that is already orthographic gets its size set on
            // the first LateUpdate.
            if (isOrthographic == _cameraWasOrthographic)
            {
                return;
            }

            _cameraWasOrthographic = isOrthographic;
            CamOrthographicModeChanged(isOrthographic);
        }

        private void CamOrthographicModeChanged(bool isOrthographic)
        {
            UpdateOrthoSize();
        }

        public void MoveCenterOfInterest(Vector3 position)
        {
            CenterOrInterest.position = position;
        }

        public void LookAtTarget()
        {
            _transform.rotation = Quaternion.LookRotation(CenterOrInterest.position - transform.position, Vector3.up);
        }

        public void Orbit(Vector2 amount)
        {
            Vector3 pos = CenterOrInterest.position;
            _transform.RotateAround(pos, Vector3.up, amount.x);
            _transform.RotateAround(pos, transform.right, amount.y);
        }

        public void Move(Vector3 position)
        {
            _transform.position = position;
        }

        public void DoZoom(float amount)
        {
            SetZoomDistance(ZoomDistance - amount);
        }

        public void SetZoomDistance(float distance)
        {
            _transform.position = CenterOrInterest.position - _transform.forward * distance;

            // Worked case: distance -2 first puts the camera 2 units past the center along
            // forward; the center is then moved 1 unit in front of the camera and ZoomDistance
            // becomes 1.
            if (distance < 0)
            {
                distance = 1;
                CenterOrInterest.position = _transform.position + _transform.forward * distance;
            }

            ZoomDistance = distance;

            UpdateOrthoSize();
        }

        private void UpdateOrthoSize()
        {
            if (CameraComponent.orthographic)
            {
                CameraComponent.orthographicSize = CalculateOrthoSize(ZoomDistance);
            }
        }

        public void RecalculateZoomDistance()
        {
            ZoomDistance = Vector3.Distance(CenterOrInterest.position, transform.position);
        }

        public void Panning(Vector2 amount)
        {
            CenterOrInterest.position += transform.right * amount.x;
            CenterOrInterest.position += transform.up * amount.y;
            // Re-placing the camera at the same distance behind the moved center makes the camera
            // follow the pan.
            SetZoomDistance(ZoomDistance);
        }

        public Vector3 CalculatePanPosition(Vector3 mousePoint)
        {
            var point = mousePoint;
            point.z = ZoomDistance;
            return -CameraComponent.ScreenToWorldPoint(point);
        }

        public void DragTo(Vector3 point)
        {
            MoveCenterOfInterest(point);
            // The absolute local z of the new center is its depth in front of the camera; the
            // camera keeps its rotation and is moved back by that depth along forward.
            var distance = Mathf.Abs(transform.InverseTransformPoint(CenterOrInterest.position).z);
            transform.position = point - transform.forward * distance;
            ZoomDistance = distance;
        }

        public void FrameObject(GameObject target, bool mainView = false)
        {
            float distance = CameraComponent.CalculateFrameDistance(target.transform, out Vector3 boundsCenter);
            MoveCenterOfInterest(boundsCenter);
            if (mainView)
                transform.position = boundsCenter + Vector3.one;
            LookAtTarget();
            SetZoomDistance(distance);
        }

        public void FrameObjects(IReadOnlyList<Transform> targets)
        {
            float distance = CameraComponent.CalculateFrameDistance(targets, out Vector3 boundsCenter);
            MoveCenterOfInterest(boundsCenter);
            LookAtTarget();
            SetZoomDistance(distance);
        }

        public void TweenTo(Vector3 position, Quaternion rotation, float duration, float zoomDistance = 1)
        {
            // Killing a running sequence stops two tweens fighting over the transform; a killed
            // sequence never runs its OnComplete, so ZoomDistance and the center keep their old
            // values.
            _tween?.Kill();
            _tween = DOTween.Sequence()
                .Append(transform.DOMove(position, duration))
                .Join(transform.DORotateQuaternion(rotation, duration))
                .OnComplete(() =>
                {
                    ZoomDistance = zoomDistance;
                    var centerOfInterest = transform.position + transform.forward * zoomDistance;
                    MoveCenterOfInterest(centerOfInterest);
                });
        }

        /// <summary>
        /// Half the frustum height at the given distance: with a 60 degree field of view and
        /// distance 5, 5 * tan(30°) ≈ 2.89.
        /// </summary>
        private float CalculateOrthoSize(float zoomDistance) => zoomDistance * Mathf.Tan(CameraComponent.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }
}
