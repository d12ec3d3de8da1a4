/*
 * A track drawable that also holds an ordered list of child track drawables. It builds a child
 * from a TimelineNode; inserts, appends and removes children; and reads them by index or as a
 * sequence. It can expand or collapse, and it decides whether a dragged set of tracks may be
 * dropped into it.
 */
namespace ELNERA.XRProj
{
    using System.Collections.Generic;
    using UnityEngine;
    using ELNERA.XRProjBase;

    public interface IGroupDrawable : ITrackDrawable
    {
        int ChildCount { get; }
        ITrackDrawable BuildTrack(TimelineNode data);
        void InsertTrack(int index, ITrackDrawable drawable);
        void AddTrack(ITrackDrawable drawable);
        void RemoveTrack(ITrackDrawable drawable);
        IEnumerable<ITrackDrawable> GetChildTracks();
        ITrackDrawable GetTrack(int index);
        int GetTrackIndex(ITrackDrawable child);
        void SetExpand(bool expand);

        /// <summary>
        /// Determines if this object can accept a drop object
        /// </summary>
        bool CanDrop(IEnumerable<ITrackDrawable> drop);
    }
}
