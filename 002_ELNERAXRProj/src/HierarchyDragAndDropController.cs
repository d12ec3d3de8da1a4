/*
 * Bridges drags that start in the hierarchy tree view to the shared drag-and-drop service. It
 * listens to the static drag events of every tree item container. At drag start it decides whether
 * the gesture belongs to a hierarchy item and, if so, begins the drag. It then forwards or
 * suppresses the later Drag and EndDrag events based on that one flag.
 */
using System.Linq;
using Battlehub.UIControls;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    public class HierarchyDragAndDropController : MonoBehaviour
    {
        public VirtualizingTreeView HierarchyTreeView;
        
        [Inject] private IDragAndDropService _dragAndDropService;
        [Inject] private ISelectionManager _selectionManager;
        [Inject] private IHierarchyIconService _iconService;

        private bool _ignoreFutureEvents;

        private void Awake()
        {
            // These events are static, so the matching unsubscribe in OnDestroy keeps a destroyed
            // controller from still receiving callbacks.
            VirtualizingItemContainer.BeginDrag += TreeBeginDrag;
            VirtualizingItemContainer.Drag += TreeDrag;
            VirtualizingItemContainer.EndDrag += TreeEndDrag;
        }

        private void OnDestroy()
        {
            VirtualizingItemContainer.BeginDrag -= TreeBeginDrag;
            VirtualizingItemContainer.Drag -= TreeDrag;
            VirtualizingItemContainer.EndDrag -= TreeEndDrag;
        }

        private void TreeBeginDrag(VirtualizingItemContainer sender, PointerEventData data)
        {
            HierarchyTreeView.DisableHorizontalScroll = true;
            // Reset at every begin so a value from an earlier drag never carries over; it gates
            // Drag and EndDrag.
            _ignoreFutureEvents = sender is not HierarchyTreeItem;

            if (_ignoreFutureEvents)
                return;

            // Dragging a selected row drags the whole selection, while an unselected row drags
            // only itself.
            var selected = sender.IsSelected ? HierarchyTreeView.SelectedItems.Cast<object>().ToArray() : new[] { sender.Item };
            
            if (selected.IsNullOrEmpty())
            {
                _ignoreFutureEvents = true;
                return;
            }

            var transforms = selected.Cast<Transform>().ToArray();
            var icon = _iconService.ResolveIcon(transforms[0]);
            
            _dragAndDropService.BeginDrag(new DragData(icon, transforms));
        }
        
        private void TreeDrag(VirtualizingItemContainer sender, PointerEventData data)
        {
            if (!_ignoreFutureEvents)
                _dragAndDropService.Drag(data);
        }

        private void TreeEndDrag(VirtualizingItemContainer sender, PointerEventData data)
        {
            // Horizontal scroll is restored even for ignored drags, matching the unconditional
            // disable at begin.
            HierarchyTreeView.DisableHorizontalScroll = false;

            if (!_ignoreFutureEvents)
                _dragAndDropService.EndDrag(data);
        }
    }
}
