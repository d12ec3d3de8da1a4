/*
 * Renders an orientation gizmo through its own camera into a texture shown in a UI viewport, and
 * lets clicks on the gizmo steer the main camera. Every frame the gizmo model copies the main
 * camera's rotation and the draw camera copies its projection mode. The mouse position is mapped
 * from the viewport rectangle into the draw camera's viewport to raycast the model. Clicking a
 * part with a direction orbits the main camera around the pivot to look along it, while a part
 * with zero direction flips orthographic mode. Clicks are ignored while an orbit tween runs.
 */
using DG.Tweening;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public readonly struct CameraOrthographicModeChanged : IEvent
    {
        public readonly bool isOrthographic;
        public CameraOrthographicModeChanged(bool isOrthographic)
        {
            this.isOrthographic = isOrthographic;
        }
    }

    [RequireComponent(typeof(Camera))]
    public class XRSceneGizmo : MonoBehaviour
    {
        [SerializeField] private XRSceneGizmoModel _model;
        [SerializeField] private RectTransform _viewport;
        [SerializeField] private Transform _pivot;
        [SerializeField] private Toggle _ortographicToggle;

        [Inject]
        private IEventSystem _eventSystem;
        
        private Camera       _drawCamera;
        private Camera       _uiCamera;
        private Camera       _mainCamera;
        private Transform    _mainTransform;
        private bool _ongoingOperation;

        [SerializeField] private float _tweenTime = .4f;

        private void Awake()
        {
            _drawCamera = GetComponent<Camera>();
            _uiCamera   = _viewport.GetComponentInParent<Canvas>().worldCamera;
            _mainCamera = Camera.main;
            _mainTransform = _mainCamera.transform;
            
            // The toggle sets the main camera's projection and raises the change; the draw camera
            // follows in Update.
            _ortographicToggle.onValueChanged.AddListener((isOn) =>
            {
                SetOrthoMode(isOn);
            });
            
            CreateRenderTexture();
            CalculateOrthographicSize();
        }

        private void OnEnable()
        {
            // beginCameraRendering fires for every camera, so Draw filters for the gizmo's own
            // camera.
            RenderPipelineManager.beginCameraRendering += Draw;
        }

        private void OnDisable()
        {
            RenderPipelineManager.beginCameraRendering -= Draw;
        }

        private void OnDestroy()
        {
            Destroy(_drawCamera.targetTexture);
        }

        private void Update()
        {
            _model.UpdateRotation(_mainTransform.rotation);
            UpdateProjectionMode();

            if (_ongoingOperation)
            {
                return;
            }
            
            var ray = GetWorldRay(Input.mousePosition);
            if (_model.Raycast(ray, out var part))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    var dir = part.Direction;

                    // A part without a direction acts as the projection switch rather than a view
                    // axis.
                    if (dir.sqrMagnitude <= 0)
                    {
                        SetOrthoMode(!_mainCamera.orthographic);
                        return;
                    }
                    
                    TweenCamera(dir);
                }
            }
        }

        private void SetOrthoMode(bool isOrthographic)
        {
            _mainCamera.orthographic = isOrthographic;
            // Updates the toggle without firing its listener, which would otherwise call
            // SetOrthoMode again.
            _ortographicToggle.SetIsOnWithoutNotify(isOrthographic);
            _eventSystem.Invoke(new CameraOrthographicModeChanged(isOrthographic));
        }

        private void UpdateProjectionMode()
        {
            if (_drawCamera.orthographic != _mainCamera.orthographic)
            {
                _drawCamera.orthographic = _mainCamera.orthographic;
            }
        }

        private void TweenCamera(Vector3 direction)
        {
            var pivot = _pivot.position;
            // The current distance to the pivot is kept, so the camera orbits at a fixed radius
            // instead of moving in or out.
            var distance = Vector3.Distance(_mainTransform.position, pivot);
            // The camera faces opposite the clicked axis, so it ends up on that axis's side of the
            // pivot looking back at it.
            var newLookRot = Quaternion.LookRotation(-direction, Vector3.up);

            _ongoingOperation = true;
            // On each tween step the position is recomputed from the new forward vector, placing
            // the camera at pivot minus forward times distance.
            _mainTransform.DORotate(newLookRot.eulerAngles, _tweenTime)
                          .OnUpdate(() => _mainTransform.position = pivot + _mainTransform.forward * -distance)
                          .OnComplete(() => _ongoingOperation = false);
        }

        private void Draw(ScriptableRenderContext context, Camera cam)
        {
            if (cam != _drawCamera)
                return;
            _model.Draw(cam);
        }

        private Ray GetWorldRay(Vector2 position)
        {
            return _drawCamera.ViewportPointToRay(GetViewportPos(position));
        }

        private Vector2 GetViewportPos(Vector2 position)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_viewport, position, _uiCamera, out var localPoint);
        
            Rect r = _viewport.rect;
            // This adds the rect height to the local y. For example, local point (40, -30) in a
            // 100 by 100 rect becomes (40, 70) and, after dividing by the size, viewport position
            // (0.4, 0.7).
            localPoint.y = r.height - localPoint.y * -1f;
            localPoint /= r.size;
            return localPoint;
        }
        
        private void CreateRenderTexture()
        {
            var size = _viewport.rect.size;
            // The texture matches the viewport rect's pixel size, with a 16-bit depth buffer.
            RenderTexture r = new RenderTexture((int)size.x, (int)size.y, 16, GraphicsFormat.R8G8B8A8_UNorm);

            if (_viewport.GetComponent<RawImage>() == null)
            {
                _viewport.AddComponent<RawImage>();
            }

            RawImage viewportImage = _viewport.GetComponent<RawImage>();
            viewportImage.texture = r;
        
            _drawCamera.targetTexture = r;
        }

        private void CalculateOrthographicSize()
        {
            var distance = _model.transform.localPosition.z;
            // The result is the half-height of the perspective view at the model's distance, so
            // switching projection keeps the gizmo about the same size. For example, distance 10
            // and a 60 degree field of view give 10 × tan 30° ≈ 5.77.
            var newSize = distance * Mathf.Tan(_drawCamera.fieldOfView * .5f * Mathf.Deg2Rad);
            _drawCamera.orthographicSize = newSize;
        }
    }
}
