/*
 * Finds the drawables for a timeline clip in a tree view and bundles them with the track's row
 * index, giving a value that orders clips by track row and then by start.
 */
using Battlehub.UIControls;
using ELNERA.XRProjBase;
using System.Linq;

namespace ELNERA.XRProj
{
    public struct ClipData
    {
        public IClipDrawable Clip { get; set; }
        public ITrackDrawable Track { get; set; }
        public int TrackIndex { get; set; }

        public bool Compare(ClipData other)
        {
            // True when this clip comes after the other: a higher track index wins, e.g. row 3
            // beats row 2, and on the same row the later start does.
            return TrackIndex > other.TrackIndex || TrackIndex == other.TrackIndex && Clip.Start > other.Clip.Start;
        }
    }

    public static class ClipSelectionHelpers
    {
        public static ClipData GetClipData(VirtualizingTreeView hierarchy, TimelineNode item)
        {
            var track = hierarchy.FindDrawable(item is TimelineTrack ? item : item.GetParentNode());
            var clip = track.FindClip(item);
            return new ClipData()
            {
                Track = track,
                Clip = clip,
                TrackIndex = hierarchy.IndexOf(track)
            };
        }

        private static IClipDrawable FindClip(this ITrackDrawable track, TimelineNode clip)
        {
            return track.GetClips().FirstOrDefault(c => c.DataItem == clip);
        }
    }
}
