using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a timeline clip item able to change XRLayerFlag from <see cref="XRRenderer"/> and <see cref="XRInteractable"/> components.
    /// </summary>
    [System.Serializable]
    public class LayerClip : TimelineClipWithExtrapolation<LayerClipExtrapolation>
    {
        [SerializeField]
        private XRLayerFlag _flags;

        /// <summary>
        /// The new XRLayerFlag to be applied.
        /// </summary>
        public XRLayerFlag Flags
        {
            get => _flags;
            set => _flags = value;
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
        /// After the clip ends, the flags are kept by default.
        /// </summary>
        public override LayerClipExtrapolation PostExtrapolate
        {
            get => _postExtrapolate;
            set => _postExtrapolate = value;
        }

        /// <summary>
        /// Reset is the fallback mode when no extrapolation is set.
        /// </summary>
        protected override LayerClipExtrapolation DefaultExtrapolation => LayerClipExtrapolation.Reset;
    }
}
