using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a clip track item that plays audio.
    /// </summary>
    public class AudioTrackClip : TimelineClip 
    {
        [SerializeField]
        private AudioMediaObject _audio;
        
        /// <summary>
        /// Audio to be played.
        /// </summary>
        public AudioMediaObject Audio
        {
            get => _audio;
            set => _audio = value;
        }

        /// <summary>
        /// Null when no audio object is assigned.
        /// </summary>
        public AudioClip AudioClip => _audio != null ? _audio.Media : null;
        
        /// <summary>
        /// Limited to 0 to 1 in the inspector.
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        private float _volume = 1;
        
        /// <summary>
        /// Perceived volume of the audio getting played.
        /// </summary>
        public float Volume
        {
            get => _volume;
            set => _volume = value;
        }
    }
}
