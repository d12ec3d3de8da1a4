using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a timeline clip item that changes the color of an <see cref="XRRenderer"/> in a <see cref="XRObject"/>.
    /// </summary>
    public class ColorClip : TimelineClipWithExtrapolation<ColorClipExtrapolation>
    {
        [SerializeField]
        private ColorClipExtrapolation _preExtrapolate;
        /// <summary>
        /// Controls behavior before the clip start.
        /// </summary>
        public override ColorClipExtrapolation PreExtrapolate
        {
            get => _preExtrapolate;
            set => _preExtrapolate = value;
        }

        [SerializeField]
        private ColorClipExtrapolation _postExtrapolate = ColorClipExtrapolation.Keep;
        public override ColorClipExtrapolation PostExtrapolate
        {
            get => _postExtrapolate;
            set => _postExtrapolate = value;
        }

        protected override ColorClipExtrapolation DefaultExtrapolation => ColorClipExtrapolation.Keep;

        [SerializeField]
        private Color _startColor = Color.white;

        /// <summary>
        /// The initial color used by <see cref="ColorClip"/>.
        /// </summary>
        public Color StartColor
        {
            get => _startColor;
            set => _startColor = value;
        }

        /// <summary>
        /// By default the color fades to fully transparent white.
        /// </summary>
        [SerializeField]
        private Color _endColor = new Color(1, 1, 1, 0);

        /// <summary>
        /// The color <see cref="ColorClip"/> will reach at the end of its duration.
        /// </summary>
        public Color EndColor
        {
            get => _endColor;
            set => _endColor = value;
        }

        /// <summary>
        /// When true, the color is multiplied by each material's own color instead of replacing it.
        /// </summary>
        [SerializeField]
        private bool _multiply = true;

        public bool Multiply
        {
            get => _multiply;
            set => _multiply = value;
        }
    }
}
