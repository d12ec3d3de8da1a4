/*
 * Presents a TrackGroup on the timeline. Children are read from the group, and inserts, adds and
 * removals go to its data. Nested groups are built as TrackGroupDrawable and tracks as
 * ActionTrackDrawable, while the group's own span is drawn by a GroupClipDrawable.
 */
using ELNERA.XRProjBase;
using System.Collections.Generic;

namespace ELNERA.XRProj {
    public class TrackGroupDrawable : BaseGroupTrackDrawable<TrackGroup, TimelineTrack>, ITimelineDrawable {

        private TrackGroup _trackGroup => GenericData;

        public float Duration => _trackGroup.Duration;

        public override void Data_InsertTrack(int index, TimelineTrack track) {
            _trackGroup.Insert(index, track);
        }

        public override void Data_AddTrack(TimelineTrack track) {
            _trackGroup.Add(track);
        }

        public override void Data_RemoveTrack(TimelineTrack track) {
            // Removal goes by instance ID, as in ActionTrackDrawable.
            _trackGroup.Remove(track.GetInstanceID());
        }

        /// <summary>
        /// Adds no rule of its own; the result is whatever the base allows.
        /// </summary>
        protected override bool CanAdd(TimelineNode track) {

            if (!base.CanAdd(track)) {
                return false;
            }

            return true;
        }

        protected override IGroupDrawable Internal_BuildGroupDrawable(TimelineNode data) => data.BuildAndInit<TrackGroupDrawable>();

        protected override ITrackDrawable Internal_BuildTrackDrawable(TimelineNode data) => data.BuildAndInit<ActionTrackDrawable>();

        protected override IEnumerable<TimelineNode> GetDataChildren() {
            return _trackGroup.Children;
        }

        public override IClipDrawable BuildClip(TimelineNode item) => item.BuildAndInit<GroupClipDrawable>();
    }
}
