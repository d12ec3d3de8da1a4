using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// The mesh a media plane shows its media on: its renderer's material and colour.
    /// </summary>
    public class MeshDisplay : MonoBehaviour
    {
        private Renderer _renderer;

        public Material Material
        {
            get
            {
                if (_renderer == null)
                {
                    _renderer = GetComponent<Renderer>();
                }

                return _renderer != null ? _renderer.material : null;
            }
        }

        public void SetColor(Color color)
        {
            var material = Material;
            if (material != null)
            {
                material.SetBaseColor(color);
            }
        }
    }
}
