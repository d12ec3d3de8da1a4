using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a timeline clip item that shows or hides an <see cref="XRObject"/> while it plays.
    /// </summary>
    public class VisibilityClip : TimelineClipWithExtrapolation<LayerClipExtrapolation>
    {
        [SerializeField]
        private bool _visible;

        /// <summary>
        /// Whether the object is shown (true) or hidden (false) during the clip.
        /// </summary>
        public bool Visible
        {
            get => _visible;
            set => _visible = value;
        }

        [SerializeField]
        private LayerClipExtrapolation _preExtrapolate;
        public override LayerClipExtrapolation PreExtrapolate
        {
            get => _preExtrapolate;
            set => _preExtrapolate = value;
        }

        [SerializeField]
        private LayerClipExtrapolation _postExtrapolate = LayerClipExtrapolation.Keep;
        /// <summary>
        /// After the clip ends, the object stays as the clip left it by default.
        /// </summary>
        public override LayerClipExtrapolation PostExtrapolate
        {
            get => _postExtrapolate;
            set => _postExtrapolate = value;
        }

        protected override LayerClipExtrapolation DefaultExtrapolation => LayerClipExtrapolation.Keep;
    }
}
