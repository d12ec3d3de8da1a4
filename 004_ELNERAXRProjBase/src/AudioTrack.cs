using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that plays audio clips.
    /// </summary>
    public class AudioTrack : ActionTrack<AxisTransform, AudioTrackClip>
    {
        /// <summary>
        /// Spatial by default.
        /// </summary>
        [SerializeField]
        private bool _spatial = true;

        /// <summary>
        /// Is this audio played as a spatial source?
        /// </summary>
        public bool Spatial
        {
            get => _spatial;
            set => _spatial = value;
        }

        /// <summary>
        /// Set while a clip is active and used by the audio processor.
        /// </summary>
        public AudioPlayer Player { get; set; }
    }
}
