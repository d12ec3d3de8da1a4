/*
 * Keeps the track tree view's selection and the timeline's track selection in step in both
 * directions. _ignoreEvent is raised while either side is being written, so the change event that
 * comes back is dropped instead of triggering the reverse update.
 */
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class TrackSelection : MonoBehaviour
    {
        [Inject] private ITimelineSelection _selection;
        [Inject] private VirtualizingTreeView _tracksView;
        [Inject] private UITrackList _trackList;

        private bool _ignoreEvent;

        private void Awake()
        {
            _tracksView.SelectionChanged += (sender, args) => { HierarchySelectionChanged(); };
            _tracksView.ItemClick += (sender, args) => { HierarchySelectionChanged(); };
            _selection.OnSelectionChanged += SelectionChanged;
        }

        public void UpdateSelection() => HierarchyForceSelection(_selection.Selected);

        private void SelectionChanged(List<TimelineNode> selection, SelectionType selectionType)
        {
            if (_ignoreEvent) return;

            // A selection that is not of type TRACK clears the tree view, because null sets
            // SelectedItems to null.
            HierarchyForceSelection(selectionType ==  SelectionType.TRACK? selection : null);
        }

        private void HierarchySelectionChanged()
        {
            if (_ignoreEvent) return;

            _ignoreEvent = true;
            // Rebuilds the selection from the data items of the tree view's selected drawables as
            // a TRACK change. Clear always runs, so an empty tree selection empties the timeline
            // selection.
            _selection.Modify(SelectionType.TRACK, () =>
            {
                _selection.Clear();
                if (_tracksView.SelectedItemsCount > 0)
                {
                    var auxIs = _tracksView.SelectedItems.Cast<ITrackDrawable>().Select(d => d.DataItem);
                    _selection.Add(auxIs);
                }
            });

            _ignoreEvent = false;
        }
        


        private void HierarchyForceSelection(IEnumerable<TimelineNode> selection)
        {
            _ignoreEvent = true;
            // Nodes with no item in the track list are dropped before mapping to drawables; a null
            // selection gives no selected items.
            _tracksView.SelectedItems = selection?.Where(item => _trackList.HasItem(item.GetInstanceID())).Select(
                item => UITrackHelpers.FindDrawable(_tracksView, item));
            _tracksView.CheckAndFixSelection();
            _ignoreEvent = false;
        }
    }
}
