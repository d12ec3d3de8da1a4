/*
 * Applies a clip area's shader settings to a renderer's materials every frame, and resets them to
 * no clipping when the area is cleared or the component is disabled. Awake caches the Renderer
 * that Materials reads, so Update and OnDisable depend on it having run.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseUnity
{
    public class ClippableObject : MonoBehaviour
    {
        [SerializeField, FormerlySerializedAs("Area")]
        private ClipArea _area;

        [SerializeField, FormerlySerializedAs("UseSharedMaterial")]
        private bool _useSharedMaterial = true;

        private Renderer _renderer;

        /// <summary>
        /// Shared materials change the asset for every renderer using it; materials gives this
        /// renderer its own copies.
        /// </summary>
        private Material[] Materials => _useSharedMaterial ? _renderer.sharedMaterials : _renderer.materials;

        public ClipArea Area {
            get { return _area; }
            set { _area = value; }
        }

        public bool UseSharedMaterial
        {
            get { return _useSharedMaterial; }
            set { _useSharedMaterial = value; }
        }

        /// <summary>
        /// Starting true makes the first frame without an area still reset the materials.
        /// </summary>
        private bool _hadArea = true;

		private void Awake()
		{
			_renderer = GetComponent<Renderer>();
		}

		private void OnDisable()
		{
			for (var i=0; i<Materials.Length; i++)
			{
				ClipArea.NoClipArea(Materials[i]);
			}
		}

		public void Update()
		{
			var materials = Materials;

			var hadArea = !_area.IsRefNull();
			if (hadArea)
			{
				foreach (var material in materials)
				{
					_area.SetShaderAttributes(material);
				}
			}
			else
			if (_hadArea)
			{
				foreach (var material in materials)
				{
					ClipArea.NoClipArea(material);
				}
			}
			// Remembering the last state means the reset runs once after the area is cleared, not
			// every frame.
			_hadArea = hadArea;
		}
    }
}
