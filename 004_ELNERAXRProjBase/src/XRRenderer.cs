using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using UnityEngine;
using UnityEngine.Rendering;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The scene's settings for the materials of a renderer on the same object: one
    /// <see cref="XRMaterial"/> per material (colour, alpha, tiling), x-ray, PBR, colour space and glow.
    /// </summary>
    public class XRRenderer : XRComponent, IPropertiesSerializationCallbacks
    {
        private static readonly int GlowId = Shader.PropertyToID("_Glow");
        private static readonly int BaseMapId = Shader.PropertyToID("_BaseMap");
        private static readonly int MatCapId = Shader.PropertyToID("_MatCapMode");

        [SerializeField]
        private List<XRMaterial> _xrMaterials = new List<XRMaterial>();

        [SerializeField]
        private bool _useXRay;

        [SerializeField]
        private CullMode _cull = CullMode.Back;

        [SerializeField]
        private MatCapMode _matCapMode;

        private bool _usePBR;
        private ColorSpace _colorSpace;
        private Renderer _renderer;

        private Renderer Renderer
        {
            get
            {
                if (_renderer == null)
                {
                    _renderer = GetComponent<Renderer>();
                }

                return _renderer;
            }
        }

        /// <summary>
        /// The renderer's own materials; empty without a renderer.
        /// </summary>
        public Material[] Materials => Renderer != null ? Renderer.materials : new Material[0];

        public IReadOnlyList<XRMaterial> XrMaterials
        {
            get
            {
                FillMaterialData();
                return _xrMaterials;
            }
        }

        /// <summary>
        /// Shows the materials see-through; turned off, each goes back to its own alpha mode.
        /// </summary>
        public bool UseXRay
        {
            get => _useXRay;
            set
            {
                _useXRay = value;
                ResetColors();
            }
        }

        public bool UsePBR
        {
            get => _usePBR;
            set => _usePBR = value;
        }

        public ColorSpace ColorSpace
        {
            get => _colorSpace;
            set => _colorSpace = value;
        }

        /// <summary>
        /// The faces every material draws; Off draws both sides.
        /// </summary>
        public CullMode Cull
        {
            get => _cull;
            set
            {
                _cull = value;
                foreach (var material in Materials)
                {
                    material.SetCull(value);
                }
            }
        }

        public MatCapMode MatCapMode
        {
            get => _matCapMode;
            set
            {
                _matCapMode = value;
                foreach (var material in Materials)
                {
                    material.SetFloat(MatCapId, (float) value);
                }
            }
        }

        private void Awake()
        {
            FillMaterialData();
        }

        /// <summary>
        /// Each material takes its XRMaterial's colour and alpha again (transparent under x-ray).
        /// </summary>
        public void ResetColors()
        {
            var materials = Materials;
            var data = XrMaterials;
            for (var i = 0; i < materials.Length && i < data.Count; i++)
            {
                materials[i].SetBaseColor(data[i].Color);
                materials[i].SetAlphaMode(_useXRay ? SurfaceType.Transparent : data[i].AlphaMode);
            }
        }

        public void SetGlow(float glowFactor)
        {
            foreach (var material in Materials)
            {
                material.SetFloat(GlowId, glowFactor);
            }
        }

        /// <summary>
        /// The XRMaterial of the material at an index, if the renderer has that many.
        /// </summary>
        public bool TryGetMaterial(int index, out XRMaterial material)
        {
            var data = XrMaterials;
            material = index >= 0 && index < data.Count ? data[index] : null;
            return material != null;
        }

        /// <summary>
        /// Applies an XRMaterial's tiling and offset to the base map of its material.
        /// </summary>
        public void UpdateUV(XRMaterial data)
        {
            var materials = Materials;
            var index = data.Index;
            if (index < 0 || index >= materials.Length)
            {
                return;
            }

            materials[index].SetTextureScale(BaseMapId, new Vector2(data.UTiling, data.VTiling));
            materials[index].SetTextureOffset(BaseMapId, new Vector2(data.UOffset, data.VOffset));
        }

        /// <summary>
        /// Applies all of an XRMaterial's settings (colour, alpha, texture, tiling) to its material.
        /// </summary>
        public void UpdateXRMaterial(XRMaterial data)
        {
            var materials = Materials;
            var index = data.Index;
            if (index < 0 || index >= materials.Length)
            {
                return;
            }

            var material = materials[index];
            material.SetBaseColor(data.Color);
            material.SetAlphaMode(_useXRay ? SurfaceType.Transparent : data.AlphaMode);
            material.SetAlphaClip(data.AlphaClip);
            material.SetCutoff(data.Cutoff);
            if (data.TextureOverride != null)
            {
                material.SetBaseMap(data.TextureOverride.Media);
            }

            UpdateUV(data);
        }

        /// <summary>
        /// Materials that have no XRMaterial yet get one that records their current values.
        /// </summary>
        private void FillMaterialData()
        {
            var materials = Renderer != null ? Renderer.sharedMaterials : new Material[0];
            for (var i = _xrMaterials.Count; i < materials.Length; i++)
            {
                var data = new XRMaterial { Index = i };
                if (materials[i] != null)
                {
                    data.SetMaterialData(i, materials[i]);
                }

                _xrMaterials.Add(data);
            }
        }

        public void BeforeSerialize()
        {
        }

        public void AfterDeserialize()
        {
            ResetColors();
            Cull = _cull;
            MatCapMode = _matCapMode;
            foreach (var data in XrMaterials)
            {
                UpdateUV(data);
            }
        }
    }
}
