using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a timeline clip item that flashes an <see cref="XRObject"/> by changing its <see cref="XRRenderer"/> components.
    /// </summary>
    public class HighlightClip : TimelineClip
    {
        /// <summary>
        /// Set while the clip is active, and null otherwise.
        /// </summary>
        public XRRenderer[] Renders { get; set; }

        /// <summary>
        /// Length of one blink cycle, in the same time units as the clip.
        /// </summary>
        [SerializeField]
        private float _blinkTimer = 0.5f;

        /// <summary>
        /// The duration of the flashing effect loop.
        /// </summary>
        public float BlinkTimer
        {
            get => _blinkTimer;
            set => _blinkTimer = value;
        }
    }
}
