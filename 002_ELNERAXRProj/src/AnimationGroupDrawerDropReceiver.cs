/*
 * Accepts a drop onto a track-group drawer and hands it to AnimationDropHandler, bundling the
 * injected services, the menu builder, and the cached canvas camera and rect transform into a
 * DropData.
 */
using ELNERA.XRProjBase;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj {
    public class AnimationGroupDrawerDropReceiver : GroupDrawerDropReceiver {

        public TimelineDropMenuBuilder _menuBuilder;

        [Inject]
        private AnimationsView _animView;

        [Inject]
        private List<ITrackTemplate> _templates;

        [Inject]
        private AnimationUIManager _animationUIManager;

        private Camera _canvasCamera;
        private RectTransform _rectTransform;

        protected override void Awake() {
            base.Awake();

            _rectTransform = GetComponent<RectTransform>();
            // Taken from the nearest parent Canvas; Unity leaves worldCamera null on a Screen
            // Space - Overlay canvas.
            _canvasCamera = GetComponentInParent<Canvas>().worldCamera;
        }

        public override bool CanDrop(IReadOnlyList<Transform> draggableObjects) {
            // No filtering: every set of dragged objects is accepted.
            return true;
        }

        public override void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) {
            var data = new AnimationDropHandler.DropData {
                templates = _templates,
                menuBuilder = _menuBuilder,
                animationsView = _animView,
                canvasCamera = _canvasCamera,
                rectTransform = _rectTransform,
                parent = (TrackGroup)Target,
                animationUIManager = _animationUIManager
            };

            AnimationDropHandler.OnDrop(screenPos, draggableObjects, data);
        }
    }
}
