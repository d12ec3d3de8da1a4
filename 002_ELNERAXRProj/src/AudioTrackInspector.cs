/*
 * Inspector for audio tracks that exposes only the track's Spatial flag as a boolean field.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(AudioTrack))]
    public class AudioTrackInspector : AutoInspector<AudioTrack>
    {
        protected override void Internal_Build()
        {
            AddProperty<GenericProperty<bool>>(nameof(AudioTrack.Spatial), false);
        }
    }
}
