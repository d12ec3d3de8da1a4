/*
 * Layer renderer for UI content: visibility turns the Canvas on or off, and X-ray mode dims the
 * CanvasGroup to a quarter of full opacity. Init and the cut-plane calls do nothing here.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class UILayerRender : XRLayerRender
    {
#pragma warning disable
        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasGroup _canvasGroup;
#pragma warning restore
        private bool _isVisible;
        private bool _useXRay;

        public override bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Both the stored flag and Canvas.enabled change, so the getter matches what is on
                // screen.
                _isVisible = value;
                _canvas.enabled = value;
            }
        }
        public override bool UseXRay
        {
            get => _useXRay;
            set
            {
                _useXRay = value;
                // X-ray shows the UI at 25% alpha; turning it off sets 100%, discarding any other
                // alpha set earlier.
                _canvasGroup.alpha = value ? .25f : 1f;
            }
        }
        public override void Init() { }

        public override void EnableCutPlane(CutPlane plane) { }

        public override void DisableCutPlane() { }
    }
}
