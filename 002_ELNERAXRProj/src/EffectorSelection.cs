/*
 * Recolors a handle's material to show selection, switching between two colors as the ISelectable
 * callbacks arrive. Awake takes the material and applies the default color at once.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class EffectorSelection : MonoBehaviour, ISelectable
    {
        public Renderer HandleRenderer;
        public Color    DefaultColor  = new Color(30 / 255f, 121 / 255f, 121 / 255f);
        public Color    SelectedColor = new Color(90 / 255f, 210 / 255f, 210 / 255f);

        private Material _mat;

        private void Awake()
        {
            // Renderer.material returns an instance owned by this renderer, so recoloring it
            // leaves other objects that use the shared asset unchanged.
            _mat = HandleRenderer.material;
            OnDeselected();
        }

        public void OnSelected()
        {
            _mat.color = SelectedColor;
        }

        public void OnDeselected()
        {
            _mat.color = DefaultColor;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; it picks the first
        /// Renderer found on this object or its children.
        /// </summary>
        private void Reset()
        {
            HandleRenderer = GetComponentInChildren<Renderer>();
        }
    }
}
