/*
 * Holds the clip items of one track row and passes their pointer, drag and time-change reports on
 * through UnityEvents. Listeners subscribe once per list rather than once per item. Each item gets
 * a reference back to this list when it is set up.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The clips of one track row. Its events carry what the clip items report.
    /// </summary>
    public class UIClipList : DiListView<int, IClipDrawable, UIClipItem>
    {
        /// <summary>
        /// These are concrete subclasses of the generic UnityEvent, because Unity serializes only
        /// concrete UnityEvent types.
        /// </summary>
        [Serializable] public class PointerClipEvent : UnityEvent<PointerEventData, TimelineNode> { }
        [Serializable] public class PointerEvent : UnityEvent<PointerEventData> { }
        [Serializable] public class ChangeTimeEvent : UnityEvent<IClipDrawable, float, float> { }

        public UITrackItem TrackItem { get; set; }

        public PointerClipEvent PointerClick { get; } = new PointerClipEvent();
        public PointerClipEvent PointerDown { get; } = new PointerClipEvent();
        public PointerClipEvent PointerUp { get; } = new PointerClipEvent();
        public PointerEvent BeginDrag { get; } = new PointerEvent();
        public PointerEvent Drag { get; } = new PointerEvent();
        public PointerEvent EndDrag { get; } = new PointerEvent();
        public ChangeTimeEvent ChangeTime { get; } = new ChangeTimeEvent();

        protected override void ItemSetup(UIClipItem item, int id, IClipDrawable data)
        {
            // Because this is set first, the item already points to this list when its own setup
            // runs.
            item.ClipList = this;
            base.ItemSetup(item, id, data);
        }

        /// <summary>
        /// Recolours the clips after the selection changed.
        /// </summary>
        public void UpdateSelection()
        {
            // Each item recolours itself from the current selection.
            foreach (var item in this)
            {
                item.UpdateSelection();
            }
        }
    }
}
