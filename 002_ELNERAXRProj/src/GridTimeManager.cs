using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Turns pointer positions into timeline times and snaps times: to the grid's smallest line
    /// gap, or to the edge of a clip that is not being moved when one lies within SnapDistance
    /// pixels. Snapping follows Snap unless it is forced.
    /// </summary>
    public class GridTimeManager : MonoBehaviour, IGridTimeManager
    {
        public bool Snap = true;

        /// <summary>
        /// How near (in pixels) a clip edge must be for a time to stick to it.
        /// </summary>
        public float SnapDistance = 8f;

        [Inject] private ITimelineGrid _grid;
        [Inject] private ITimelineDrawer _drawer;
        [Inject] private ITimelineSelection _selection;

        public float GetTimeInScreenPosition(Vector2 screenPos, bool forceSnap = false)
        {
            var time = _grid.GetTimeInScreenPosition(screenPos, false);
            return AdjustTime(time, forceSnap, false);
        }

        public float AdjustTime(float time, bool forceSnap = false, bool snapOnClips = true)
        {
            if (!Snap && !forceSnap)
            {
                return time;
            }

            if (snapOnClips && TryGetClipEdge(time, out var edge))
            {
                return edge;
            }

            var gap = _grid.TimeGap;
            return gap > 0f ? Mathf.Round(time / gap) * gap : time;
        }

        public float GetXPositionAtTime(float time) => _grid.GetXPositionAtTime(time);

        private bool TryGetClipEdge(float time, out float edge)
        {
            edge = time;
            var timeline = _drawer.Timeline;
            if (timeline == null)
            {
                return false;
            }

            var x = _grid.GetXPositionAtTime(time);
            var best = SnapDistance;
            var found = false;
            foreach (var track in timeline.GetChildTracks())
            {
                found |= FindEdge(track, x, ref best, ref edge);
            }

            return found;
        }

        private bool FindEdge(ITrackDrawable track, float x, ref float best, ref float edge)
        {
            var found = false;
            if (track is IGroupDrawable group)
            {
                foreach (var child in group.GetChildTracks())
                {
                    found |= FindEdge(child, x, ref best, ref edge);
                }

                return found;
            }

            foreach (var clip in track.GetClips())
            {
                if (_selection.Contains(clip.DataItem))
                {
                    continue;
                }

                foreach (var time in new[] { clip.Start, clip.GetEndTime() })
                {
                    var distance = Mathf.Abs(_grid.GetXPositionAtTime(time) - x);
                    if (distance <= best)
                    {
                        best = distance;
                        edge = time;
                        found = true;
                    }
                }
            }

            return found;
        }
    }
}
