/*
 * Row of the track tree view that shows a type icon for its timeline node and hosts a drawer taken
 * from an injected pool. The drawer goes back to the pool when the row gets a different node or is
 * destroyed. Selection is taken from the timeline selection service, and the row background stops
 * catching raycasts while a drag is in progress.
 */
using Battlehub.UIControls;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class TrackViewItem : VirtualizingTreeViewItem
    {
        public Image IconImage;
        public RectTransform DrawerContainer;

        [FormerlySerializedAs("BackgroundImage")] [SerializeField]
        private Image _backgroundImage;

        [Inject(Id = typeof(TrackViewDrawer))]
        private ComponentDrawerPool _drawerPool;
        [Inject] private ITypeIconService _iconService;
        [Inject] private IDragAndDropService _dragAndDropService;
        [Inject] private ITimelineSelection _selection;

        public TimelineNode Track { get; private set; }

        public TrackViewDrawer Drawer { get; private set; }

        protected override void StartOverride()
        {
            base.StartOverride();

            // With raycasts off, the background no longer blocks pointer hits on whatever lies
            // beneath it during a drag.
            _dragAndDropService.OnBeginDrag.AddListener(_ => _backgroundImage.raycastTarget = false);
            _dragAndDropService.OnEndDrag.AddListener(() => _backgroundImage.raycastTarget = true);

            UpdateSelection();
        }

        private void OnDisable()
        {
            // Clearing the node means that a later Setup call with the same node is not skipped by
            // its equality check.
            Track = null;
        }

        private void UpdateSelection()
        {
            // This only ever turns selection on; a row whose node is not selected keeps whatever
            // state it had.
            if (Track != null && _selection.Contains(Track))
            {
                IsSelected = true;
            }
        }

        public void Setup(TimelineNode track)
        {
            if (track == Track)
            {
                return;
            }

            if (Drawer != null)
            {
                _drawerPool.Dispose(Drawer);
                Drawer = null;
            }

            Track = track;
            UpdateSelection();

            IconImage.sprite = _iconService.GetIcon(track.GetType());
            IconImage.DisableSpriteOptimizations();

            if (_drawerPool.TryGetInspectorFor(track, out ComponentDrawer drawer, DrawerContainer, false, true))
            {
                Drawer = (TrackViewDrawer)drawer;
                LayoutRebuilder.ForceRebuildLayoutImmediate(Drawer.Transform);
            }
        }

        private void OnDestroy()
        {
            if (Drawer != null)
            {
                _drawerPool.Dispose(Drawer);
            }
        }
    }
}
