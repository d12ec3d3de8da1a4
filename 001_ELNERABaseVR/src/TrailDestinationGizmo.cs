/*
 * Marker shown at the teleport destination. SetPosition moves it and records Position, which
 * Teleporter reads back as the end of the trail. SetNormal lays it on the surface, and visibility
 * is simply the renderer's enabled flag.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TrailDestinationGizmo : MonoBehaviour
    {
        public Vector3 Position { get; private set; }

        /// <summary>
        /// Only use shared material if you are planning to modify the material it will affect
        /// all objects that uses this material instance
        /// </summary>
        public bool UseSharedMaterial = true;

        [SerializeField, ColorUsage(true, true, 0, 8, .125f, 3)]
        private Color _color = Color.green;
        public string ColorProperty = "_Color";
        public SkinnedMeshRenderer Renderer;

        private Material _material;
        public bool IsVisible => Renderer.enabled;
        
        private void Awake()
        {
            // With the shared material, SetColor changes every renderer that uses it; otherwise
            // Renderer.material gives this renderer its own copy.
            _material = UseSharedMaterial ? Renderer.sharedMaterial : Renderer.material;
            SetColor(_color);
        }
        private void SetVisible(bool visible)
        {
            Renderer.enabled = visible;
        }

        public void Show()
        {
            SetVisible(true);
        }

        public void Hide()
        {
            SetVisible(false);
        }

        public void SetColor(Color color)
        {
            _color = color;
            _material.SetColor(ColorProperty, color);
        }

        public void SetNormal(Vector3 normal)
        {
            // Turns the model's up axis onto the given normal; Teleporter passes the hit normal so
            // the marker lies flat on the surface.
            transform.rotation = Quaternion.FromToRotation(Vector3.up, normal);
        }

        public void SetPosition(Vector3 position)
        {
            Position = position;
            transform.position = position;
        }
    }
}
