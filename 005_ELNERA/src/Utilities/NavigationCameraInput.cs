/*
 * Maps screen positions to camera rays and hit tests for navigation input, optionally through a UI
 * RectTransform that shows the camera's image (ViewportData), and keeps a list of UI rectangles
 * where input is to be ignored. Subclasses supply the input handling, and Awake caches the sibling
 * NavigationCamera.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNERA.Utilities;

namespace ELNERA.Utilities
{
    public struct ViewportData
    {
        public Camera UICamera { get; set; }
        public RectTransform Rect { get; set; }

        public ViewportData(Camera uiCamera, RectTransform rect)
        {
            UICamera = uiCamera;
            Rect = rect;
        }

        /// <summary>
        /// A ViewportData counts as set only when it has a Rect; GetWorldRay uses this to choose
        /// between the UI rectangle and the plain screen.
        /// </summary>
        public static implicit operator bool(ViewportData data) => data.Rect != null;
    }

    [RequireComponent(typeof(NavigationCamera))]
    public abstract class NavigationCameraInput : MonoBehaviour, ICameraInput
    {
        public NavigationCamera Navigation { get; private set; }

        public ViewportData Viewport { get; set; }

        [SerializeField]
        private List<RectTransform> _ignoreArea = new List<RectTransform>();

        public IReadOnlyList<RectTransform> IgnoreArea => _ignoreArea;

        protected virtual void Awake()
        {
            Navigation = GetComponent<NavigationCamera>();
        }

        public Ray GetWorldRay(Vector2 screenPosition)
        {
            return Navigation.CameraComponent.ViewportPointToRay(Viewport ? GetViewportPos(screenPosition) : (Vector2)Navigation.CameraComponent.ScreenToViewportPoint(screenPosition));
        }

        public Vector2 GetViewportPos(Vector2 screenPosition)
        {
            var rect = Viewport.Rect;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPosition, Viewport.UICamera, out Vector2 localPoint);

            // Adds the rectangle height to the local y, then divides by the size: with height 400,
            // a local y of -100 gives 300 and then 0.75.
            localPoint.y = rect.rect.height - localPoint.y * -1;

            localPoint /= rect.rect.size;

            return localPoint;
        }

        public bool ContainsScreenPoint(Vector2 screenPosition)
        {
            var rect = Viewport.Rect;
            // With no viewport rect, every screen point counts as inside.
            if (!(rect is null))
            {
                return RectTransformUtility.RectangleContainsScreenPoint(rect, screenPosition, Viewport.UICamera);
            }
            else return true;
        }

        public bool IsInsideIgnoreArea(Vector2 screenPosition)
        {
            foreach (var rect in IgnoreArea)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(rect, screenPosition, Viewport.UICamera))
                {
                    return true;
                }
            }
            return false;
        }

        public void AddIgnoreArea(params RectTransform[] area) => _ignoreArea.AddRange(area);
    }
}
