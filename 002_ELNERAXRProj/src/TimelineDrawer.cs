/*
 * Shows a timeline as a tree of groups and tracks, and handles binding, expand and collapse, and
 * drag-and-drop with undo. OpenTimeline stores the timeline and calls DrawTimeline. DrawTimeline
 * sets the timeline as the single tree root, frames the grid to its duration, expands items, and
 * then redraws the track list one frame later. If the object is inactive, drawing waits until
 * OnEnable. Redraw saves which items are expanded, clears, rebuilds a frame later and then
 * refreshes the selection.
 */
using System;
using System.Collections;
using System.Linq;
using ELNERA.XRProjBase;
using UnityEngine;
using Battlehub.UIControls;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Adapter that HandleDrop uses to move tracks between groups; each method forwards to the
    /// group or the track.
    /// </summary>
    internal class TimelineParenting : IParentingHandler<IGroupDrawable, ITrackDrawable>
    {
        public IGroupDrawable GetParent(ITrackDrawable track)
        {
            return track.Parent;
        }

        public int GetLength(IGroupDrawable group)
        {
            return group.ChildCount;
        }

        public ITrackDrawable ElementAt(IGroupDrawable group, int index)
        {
            return group.GetTrack(index);
        }

        public int IndexOf(IGroupDrawable group, ITrackDrawable track)
        {
            return group.GetTrackIndex(track);
        }

        public void Add(IGroupDrawable group, ITrackDrawable track)
        {
            group.AddTrack(track);
        }

        /// <summary>
        /// The group API takes the index first, so the arguments are swapped here.
        /// </summary>
        public void Insert(IGroupDrawable group, ITrackDrawable track, int index)
        {
            group.InsertTrack(index, track);
        }

        public void Remove(IGroupDrawable group, ITrackDrawable track)
        {
            group.RemoveTrack(track);
        }
    }

    public class TimelineDrawer : MonoBehaviour, ITimelineDrawer
    {
        /// <summary>
        /// One shared instance is passed to every HandleDrop call.
        /// </summary>
        private readonly TimelineParenting _parentingHandler = new();


        #region Inject

        [Inject] private ITimelineGrid _grid;
        [Inject] private UITrackList _tracksList;
        [Inject] private IUndoManager _undoManager;
        [Inject] private VirtualizingTreeView _tracksView;

        #endregion

        public ITimelineDrawable Timeline { get; private set; }

        private TrackSelection _trackSelection;

        /// <summary>
        /// Set when OpenTimeline runs while the object is inactive, because coroutines cannot start
        /// then; OnEnable uses it and clears it.
        /// </summary>
        private bool _pendingUpdate;

        private void Awake()
        {
            _grid.OnUpdateGrid += UpdateTracks;
            _trackSelection = GetComponentInChildren<TrackSelection>();
            SetupTracksView();
        }

        private void OnEnable()
        {
            if (_pendingUpdate)
            {
                // DrawRoutine waits one frame before drawing.
                StartCoroutine(DrawRoutine());
                _pendingUpdate = false;
            }
        }

        private IEnumerator DrawRoutine()
        {
            yield return null;
            DrawTimeline();
        }

        #region TreeView methods

        private void SetupTracksView()
        {
            _tracksView.ItemDataBinding += OnDataBinding;
            _tracksView.ItemBeginDrop += OnBeforeDrop;
            _tracksView.ItemDrop += OnDropItem;
            _tracksView.ItemExpanding += OnItemExpand;
            _tracksView.ItemExpanded += ItemExpanded;
            _tracksView.ItemCollapsed += OnItemCollapsed;
        }

        /// <summary>
        /// Every item, including the timeline root, is cast to ITrackDrawable, so every tree item
        /// must implement it. Only groups can be parents, and they show an expander only when
        /// ChildCount is above zero. The root can never be dragged.
        /// </summary>
        private void OnDataBinding(object sender, VirtualizingTreeViewItemDataBindingArgs e)
        {
            ITrackDrawable track = ((ITrackDrawable)e.Item);
            e.ItemPresenter.GetComponent<TrackViewItem>().Setup(track.DataItem);

            e.CanBeParent = false;
            e.HasChildren = false;
            if (e.Item is IGroupDrawable group)
            {
                e.CanBeParent = true;
                e.HasChildren = group.ChildCount>0;
            }

            e.CanDrag = e.Item != Timeline;
        }

        /// <summary>
        /// The cast holds because only items bound as groups can have children to expand.
        /// </summary>
        private void OnItemExpand(object sender, VirtualizingItemExpandingArgs e)
        {
            IGroupDrawable group = ((IGroupDrawable)e.Item);
            
            e.Children = group.GetChildTracks();
        }
        
        private void ItemExpanded(object item)
        {
            IGroupDrawable group = (IGroupDrawable)item;
            group.SetExpand(true);
            RedrawTracks();
        }

        private void OnItemCollapsed(object sender, VirtualizingItemCollapsedArgs e)
        {
            IGroupDrawable group = (IGroupDrawable)e.Item;
            group.SetExpand(false);

            Collapse(group);
            RedrawTracks();
        }

        /// <summary>
        /// The receiving group is the drop target itself for SetLastChild, and otherwise the
        /// target's parent. A drop beside the root is cancelled before CanDrop is reached, so the
        /// root's parent is never asked. A drop with no action is cancelled too, and so is any drop
        /// the group rejects.
        /// </summary>
        private void OnBeforeDrop(object sender, ItemDropCancelArgs e)
        {
            IGroupDrawable group;
            if (e.Action == ItemDropAction.SetLastChild)
            {
                group = (IGroupDrawable)e.DropTarget;
            }
            else
            {
                group = ((ITrackDrawable)e.DropTarget).Parent;
            }

            if (e.DropTarget == Timeline && e.Action != ItemDropAction.SetLastChild
                || e.Action == ItemDropAction.None
                || !group.CanDrop(e.DragItems.Cast<ITrackDrawable>()))
            {
                e.Cancel = true;
            }
        }

        private void OnDropItem(object sender, ItemDropArgs e)
        {
            // HandleDrop builds the move as a command that is recorded for undo, with
            // OnDropExecute as its callback.
            var command = _tracksView.HandleDrop(e, _parentingHandler, OnDropExecute);

            _undoManager.AddCommand(command, true);
        }

        /// <summary>
        /// Tracks are redrawn first so each destination has a drawer. The null-conditional skips
        /// targets whose drawer is not found.
        /// </summary>
        private void OnDropExecute(DropInfo<IGroupDrawable, ITrackDrawable>[] from, DropInfo<IGroupDrawable, ITrackDrawable>[] to)
        {
            RedrawTracks();
            foreach (var t in to)
            {
                ITrackDrawable track = t.Target;
                DrawablesHelpers.GetTrackDrawer<TrackViewDrawer>(_tracksView, track)?.OnDrop(t);
            }
        }
        #endregion

        public void UpdateTracks()
        {
            _tracksList.UpdateTracks();
        }

        private void Collapse(IGroupDrawable group)
        {
            foreach (var track in group.GetChildTracks())
            {
                if (_tracksList.HasItem(track.GetId()))
                {
                    if (track is IGroupDrawable subGroup)
                    {
                        Collapse(subGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Temporally destroy current tracks and recreate
        /// </summary>
        public async void Redraw()
        {
            // Saved locally because Clear sets Timeline to null.
            ITimelineDrawable timeline = Timeline;
            // Items expanded now are passed to DrawTimeline so the same groups reopen after the
            // rebuild.
            var expanded = _tracksView.Items.Cast<object>().Where(i => _tracksView.IsExpanded(i)).ToArray();
            
            Clear();
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            Timeline = timeline;
            DrawTimeline(expanded);
            // Two frames give the one-frame-deferred RedrawTracksRoutine started by DrawTimeline
            // time to run before the selection is refreshed.
            await UniTask.DelayFrame(2, PlayerLoopTiming.Update);
            _trackSelection.UpdateSelection();
        }

        public void RedrawTracks()
        {
            // With no timeline or no data item, the list is emptied instead of redrawn.
            if (Timeline == null || Timeline.DataItem == null)
            {
                _tracksList.Clear();
                return;
            }
            _tracksList.Redraw();
        }

        public void OpenTimeline(ITimelineDrawable drawable)
        {
            // Coroutines cannot start on an inactive object, so drawing is postponed to OnEnable.
            bool enable = gameObject.activeInHierarchy;
            Timeline = drawable;
            _pendingUpdate = !enable;
            
            if (enable)
            {
                DrawTimeline();
            }
        }

        public void Clear()
        {
            // Returning here skips a pointless redraw when nothing is open; otherwise, setting
            // Timeline to null and drawing empties the tree.
            if (Timeline == null)
            {
                return;
            }
            Timeline = null;
            DrawTimeline();
        }

        /// <summary>
        /// With a null toExpand, only the root is expanded. Redraw instead passes its saved array,
        /// for example the root and one group, and both are expanded again.
        /// </summary>
        private void DrawTimeline(object[] toExpand = null)
        {
            _tracksList.Clear();

            if (Timeline != null)
            {
                _tracksView.Items = new ITimelineDrawable[] { Timeline};
                _grid.Frame(0, Timeline.Duration, 0.1f);

                if (toExpand == null)
                {
                    toExpand = new object[] {Timeline};
                }
                foreach (object item in toExpand)
                {
                    _tracksView.Expand(item);
                }
            }
            else
            {
                _tracksView.Items = null;
            }

            RefreshTracks();
        }
        
        private void RefreshTracks()
        {
            // When the object is inactive, nothing redraws here; only the OnEnable path set up by
            // OpenTimeline draws later.
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(RedrawTracksRoutine());
            }
        }

        private IEnumerator RedrawTracksRoutine()
        {
            yield return null;
            RedrawTracks();
        }


    }



}
