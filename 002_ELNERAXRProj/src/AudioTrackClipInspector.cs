/*
 * Inspector for audio track clips: after the shared Start and Duration fields from the base class,
 * it adds an audio media picker and a volume slider.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(AudioTrackClip))]
    public class AudioTrackClipInspector : BaseClipInspector<AudioTrackClip>
    {
        protected override void Internal_Build()
        {
            base.Internal_Build();
            AddProperty<ComponentProperty<AudioMediaObject>>(nameof(AudioTrackClip.Audio), false);
            // Volume is clamped to the range 0 to 1.
            AddProperty<FloatSliderProperty>(nameof(AudioTrackClip.Volume), false).SetLimits(0, 1);
        }
    }
}
