using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// An object that layers act on. Its flags are the combined flags of its layers: Hide turns
    /// its renderer and collider off, XRay shows it see-through, Identify shows its identification.
    /// </summary>
    public class XRLayerItem : XRComponent
    {
        private XRLayerFlag _flags;
        private Collider _collider;
        private Renderer _renderer;
        private XRRenderer _xrRenderer;

        /// <summary>
        /// The manager of the scene the item is registered with; not saved, set on registration.
        /// </summary>
        public XRLayerManager LayerManager { get; set; }

        public XRLayerFlag Flags
        {
            get => _flags;
            set
            {
                _flags = value;
                ApplyFlags();
            }
        }

        /// <summary>
        /// Takes the collider and renderers on the item's own object.
        /// </summary>
        public void GetSelfColliderAndRender()
        {
            _collider = GetComponent<Collider>();
            _renderer = GetComponent<Renderer>();
            _xrRenderer = GetComponent<XRRenderer>();
        }

        private void ApplyFlags()
        {
            if (_renderer == null && _collider == null && _xrRenderer == null)
            {
                GetSelfColliderAndRender();
            }

            var hidden = (_flags & XRLayerFlag.Hide) != 0;
            if (_renderer != null)
            {
                _renderer.enabled = !hidden;
            }

            if (_collider != null)
            {
                _collider.enabled = !hidden;
            }

            if (_xrRenderer != null)
            {
                _xrRenderer.UseXRay = (_flags & XRLayerFlag.XRay) != 0;
            }

            var identification = GetComponent<ObjectIdentification>();
            if (identification != null)
            {
                identification.IsVisible = !hidden && (_flags & XRLayerFlag.Identify) != 0;
            }
        }
    }
}
