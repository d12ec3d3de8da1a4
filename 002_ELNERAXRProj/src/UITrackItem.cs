/*
 * One track row in the clip area, bound to an ITrackDrawable and owning a UIClipList of clip views
 * keyed by clip id. Redraw reconciles that list with the track. Clips that no longer pass CanDraw
 * are removed, and each drawable clip is redrawn if already shown or added if not. Selection only
 * changes the row's colour.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(UIClipList))]
    public class UITrackItem : ListViewItem<int, ITrackDrawable>
    {
        public Image Graphic;
        public Color TrackSelectedColor;
        public Color TrackIdleColor;

        public UIClipList ClipList { get; private set; }

        public TimelineNode Item => Data.DataItem;

        private readonly List<IClipDrawable> _removeList = new List<IClipDrawable>(10);

        private ITimelineGrid _grid;
        private ITimelineSelection _selection;

        [Inject]
        public void Constructor(ITimelineSelection selection, ITimelineGrid grid)
        {
            _grid = grid;
            _selection = selection;
        }

        protected void Awake()
        {
            ClipList = GetComponent<UIClipList>();
            ClipList.TrackItem = this;
        }

        public override void Dispose()
        {
            base.Dispose();

            ClipList.Clear();
        }

        protected override void ItemSetup(ITrackDrawable data)
        {
            SetSelected(_selection.Contains(Item));
        }

        public void Redraw()
        {
            // Removals are collected first so the clip list is not changed while it is being
            // enumerated.
            _removeList.Clear();

            foreach (UIClipItem clip in ClipList)
            {
                if (!CanDraw(clip.Data))
                {
                    _removeList.Add(clip.Data);
                }
            }

            foreach (IClipDrawable clip in _removeList)
            {
                OnRemoveClip(clip);
            }
            
            foreach (IClipDrawable clip in Data.GetClips())
            {
                if (CanDraw(clip))
                {
                    DrawOrUpdate(clip);
                }
            }
        }

        public void SetSelected(bool select)
        {
            Graphic.color = select ? TrackSelectedColor : TrackIdleColor;
        }

        public bool ValidateClip(IClipDrawable clip)
        {
            return Data.ValidateClip(clip);
        }

        public bool CanDraw(IClipDrawable clip)
        {
            // A clip is drawn when the track still contains it and either the grid's IsInRange
            // accepts its start and end, or its node is selected, even outside that range.
            return Data.ContainsClip(clip) && (_grid.IsInRange(clip.Start, clip.GetEndTime()) || _selection.Contains(clip.DataItem));
        }

        public bool IsDrawing(IClipDrawable clip)
        {
            return ClipList.HasItem(clip.GetId());
        }

        private void DrawOrUpdate(IClipDrawable clip)
        {
            if (IsDrawing(clip))
            {
                ClipList.GetItem(clip.GetId()).Redraw();
            }
            else
            {
                OnAddClip(clip);
            }
        }

        public void OnAddClip(IClipDrawable clip)
        {
            // AddItem returns the new view, which is redrawn at once.
            ClipList.AddItem(clip.GetId(), clip).Redraw();
        }

        public void OnRemoveClip(IClipDrawable clip)
        {
            ClipList.RemoveItem(clip.GetId());
        }
    }
}
