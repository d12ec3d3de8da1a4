/*
 * Renders the local player's eye camera into a screen-sized render texture, shown by a RawImage
 * behind the rest of the canvas, and shifts that image as the side panel moves. Awake gives the
 * canvas its own UI camera and creates the texture. If the eye has a navigation camera input,
 * Awake also passes it the UI camera and the viewport rect. The texture is recreated whenever this
 * rect's dimensions change.
 */
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.Utilities;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    [RequireComponent(typeof(Canvas))]
    public class SidePanelViewportAdjustment : MonoBehaviour
    {
        [SerializeField]
        private ExpandablePanel _sidePanel;

        [SerializeField]
        private RawImage _viewportImage;

        public RectTransform ViewportRect => _viewportImage.rectTransform;

        private Canvas _canvas;
        private RenderTexture _texture;
        private Camera _playerCamera;

        [Inject]
        private IPlayerController _localPlayer;

        private void Awake()
        {
            SetupCanvas();

            _sidePanel.OnMove += SidePanelMove;

            // The first sibling draws first, so the viewport sits behind all other UI on the
            // canvas.
            ViewportRect.SetAsFirstSibling();

            _playerCamera = _localPlayer.Eye;

            CreateTexture();

            if (_localPlayer.Eye.TryGetComponent<NavigationCameraInput>(out var cameraInput))
                cameraInput.Viewport = new ViewportData(_canvas.worldCamera, ViewportRect);
        }

        private void OnRectTransformDimensionsChange()
        {
            // _texture is null until Awake creates it, so dimension changes before then are
            // skipped.
            if (_texture != null)
            {
                // The old texture's hardware resources are released before a new one replaces it.
                _texture.Release();
                CreateTexture();
            }
        }

        private void CreateTexture()
        {
            var texture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
            SetTexture(texture);
        }

        private void SidePanelMove(Vector2 pos)
        {
            // The image moves by half the panel offset: a panel at x = 300 puts the viewport's
            // anchored x at 150.
            ViewportRect.anchoredPosition = ViewportRect.anchoredPosition.SetX(pos.x / 2);
        }

        private void SetTexture(RenderTexture texture)
        {
            _texture = texture;
            _playerCamera.targetTexture = texture;
            _viewportImage.texture = texture;
        }

        private void SetupCanvas()
        {
            _canvas = GetComponent<Canvas>();
            Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            // The UI camera is kept out of XR rendering and targets no eye.
            uiCamera.GetUniversalAdditionalCameraData().allowXRRendering = false;
            uiCamera.stereoTargetEye = StereoTargetEyeMask.None;
            uiCamera.cullingMask = LayerMask.GetMask("UI"); // We don't call LayerConstants so that these scripts can be used in multiple projects.
            _canvas.renderMode = RenderMode.ScreenSpaceCamera;
            _canvas.worldCamera = uiCamera;
        }
    }
}
