/*
 * UI rectangle that hosts the scene camera. Awake builds the ViewportCameraInput's viewport data
 * from the parent canvas camera and this RectTransform. Each LateUpdate feeds camera input only
 * while the pointer is over the rect or a previous move is still active. It also offers tweened
 * moves to hotspots and screen-to-world helpers, and the most recently enabled instance is
 * published as Current.
 */
using ELNERA.BaseUnity;
using ELNERA.Utilities;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    public class CameraViewport : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Set in OnEnable and not cleared in this class, so it keeps the last enabled viewport.
        /// </summary>
        public static CameraViewport Current { get; private set; }
        
        public Camera Camera => CameraInput.CameraComponent;
        public bool IsMouseOver { get; private set; }
        
        public ViewportCameraInput CameraInput;

        private bool _moving;
        
        private void Awake()
        {
            var rectTransform = GetComponent<RectTransform>();
            var parentCanvas = GetComponentInParent<Canvas>();
            // Built once from the parent canvas's world camera and this rect.
            CameraInput.Viewport = new ViewportData(parentCanvas.worldCamera, rectTransform);
        }

        private void OnEnable() => Current = this;

        private void LateUpdate() => ProcessCameraInputs();
        
        private void ProcessCameraInputs()
        {
            // _moving holds the last ProcessInputs result; while true, input keeps being processed
            // even with the pointer outside the rect.
            if (IsMouseOver || _moving)
                _moving = CameraInput.ProcessInputs();
        }

        public void GoTo(Hotspot hotspot)
        {
            var rotation = hotspot.GetRotation();
            var position = hotspot.GetPosition();
            // First-person hotspots raise the target by 1.65 units, e.g. a hotspot at y = 0 puts
            // the camera at y = 1.65.
            if (hotspot.Mode == CameraPoseMode.FirstPerson)
                position += Vector3.up * 1.65f;
            GoTo(position, rotation, hotspot.FocusDistance);
        }

        /// <summary>
        /// Tween duration is fixed at 0.5.
        /// </summary>
        public void GoTo(Vector3 position, Quaternion rotation, float distance) => 
            CameraInput.Navigation.TweenTo(position, rotation, 0.5f, distance);
        
        public Ray GetWorldRay(Vector2 screenPosition) => CameraInput.GetWorldRay(screenPosition);
        /// <summary>
        /// Maps a raw screen position into the viewport, then back to this camera's screen space,
        /// so gizmo hit tests use viewport-relative coordinates.
        /// </summary>
        public Vector2 GetFixedScreenPosition(Vector2 screenPosition) => 
            Camera.ViewportToScreenPoint(CameraInput.GetViewportPos(screenPosition));
        public bool CheckGizmoHit(IXRGizmo gizmo, out Vector3 hitPoint) => 
            gizmo.HitTest(GetFixedScreenPosition(Input.mousePosition), Camera, out hitPoint);
        
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => IsMouseOver = true;
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => IsMouseOver = false;
    }
}
