/*
 * Creates and removes clips on action tracks as undoable commands, keeping the clip data, its
 * drawable and the visible track list in step. AddDefaultClip builds a clip of fixed length and
 * passes it to AddClip. AddClip moves the clip's start later until the track accepts it, then
 * records the add. DeleteClip records the reverse pair. The two Internal methods do the work that
 * the undo commands run in either direction.
 */
using Battlehub.UIControls;
using ELNERA.XRProjBase;
using System.Linq;

namespace ELNERA.XRProj
{
    public static class ActionTrackUIHelpers
    {
        /// <summary>
        /// Length in seconds given to every clip that AddDefaultClip creates.
        /// </summary>
        public const float DEFAULT_CLIP_LENGTH = 1f;

        private static ActionTrack GetActionTrack(this ITrackDrawable track) => (ActionTrack)track.DataItem;

        public static TimelineClip AddDefaultClip(UITrackList tracks, ITrackDrawable trackDraw, float time, IUndoManager undoManager)
        {
            var clip = GetActionTrack(trackDraw).CreateClip(time, DEFAULT_CLIP_LENGTH);
            return AddClip(tracks, trackDraw, clip, undoManager);
        }

        public static TimelineClip AddClip(UITrackList tracks, ITrackDrawable trackDraw, TimelineClip clip, IUndoManager undoManager)
        {
            var actionTrack = GetActionTrack(trackDraw);
            // The start only moves later, in MIN_TIME_UNIT steps, and stops at the first position
            // ValidateClip accepts. For example, with a unit of 0.01 a clip at 2.0 that is refused
            // is tried at 2.01, then 2.02, and so on.
            while (!actionTrack.ValidateClip(clip))
                clip.Start += XRAnimation.MIN_TIME_UNIT;

            AddClipUndo(tracks, trackDraw, clip, undoManager);

            return clip;
        }

        public static void DeleteClip(UITrackList tracks, ITrackDrawable trackDraw, TimelineClip clip, IUndoManager undo)
        {
            // Redo removes the clip and undo adds the same clip object back, so the clip data is
            // kept for undo after it leaves the track.
            undo.AddCommand(() => Internal_RemoveClip(tracks, trackDraw, clip),
                () => Internal_AddClip(tracks, trackDraw, clip), true);
        }

        private static void AddClipUndo(UITrackList tracks, ITrackDrawable trackDraw, TimelineClip clip, IUndoManager undo)
        {
            undo.AddCommand(() => Internal_AddClip(tracks, trackDraw, clip), () => Internal_RemoveClip(tracks, trackDraw, clip), true);
        }

        private static void Internal_AddClip(UITrackList tracks, ITrackDrawable trackDraw, TimelineClip clip)
        {
            var clipDrawable = trackDraw.BuildClip(clip);
            trackDraw.AddClip(clipDrawable);
            // The row in the track list is told about the new clip only when the list is active
            // and holds an item for this track's instance id. Otherwise only the track drawable
            // changes.
            if (tracks.isActiveAndEnabled && tracks.TryGetItem(trackDraw.DataItem.GetInstanceID(), out var track))
                track.OnAddClip(clipDrawable);
        }

        private static void Internal_RemoveClip(UITrackList tracks, ITrackDrawable trackDraw, TimelineClip clip)
        {
            // The drawable is found by reference equality between its DataItem and the clip.
            var clipDrawable = trackDraw.GetClips().FirstOrDefault(c => c.DataItem == clip);
            trackDraw.RemoveClip(clipDrawable);
            if (tracks.isActiveAndEnabled && tracks.TryGetItem(trackDraw.DataItem.GetInstanceID(), out var track))
                track.Redraw();
        }
    }
}
