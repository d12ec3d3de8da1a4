/*
 * Presents an ActionTrack on the timeline. Its clips come from the track's Clips, edits are
 * forwarded to the track data, and each clip is drawn by an AnimationClipDrawable.
 */
using ELNERA.XRProjBase;
using System.Collections.Generic;

namespace ELNERA.XRProj {
    public class ActionTrackDrawable : BaseTrackDrawable<ActionTrack> {
        public override IEnumerable<TimelineNode> GetDataClips() {
            return GenericData.Clips;
        }

        public override bool ValidateClip(IClipDrawable clip) => GenericData.ValidateClip((TimelineClip)clip.DataItem);

        public override void Data_AddClip(TimelineNode clip) {
            GenericData.AddClip((TimelineClip)clip);
        }

        public override void Data_RemoveClip(TimelineNode clip) {
            // Removal goes by the clip's instance ID rather than by reference.
            GenericData.RemoveClip(clip.GetInstanceID());
        }

        public override IClipDrawable BuildClip(TimelineNode item) => item.BuildAndInit<AnimationClipDrawable>();
    }
}
