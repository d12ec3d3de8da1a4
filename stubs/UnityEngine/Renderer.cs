// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and LineRenderer: they keep
// their materials and settings (nothing is drawn). Reading `material(s)` gives the renderer its own
// copies, as Unity does; bounds come from the mesh and the transform.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material[] _shared = new Material[0];
        private bool _instanced;

        public bool enabled { get; set; } = true;
        public bool forceRenderingOff { get; set; }
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }
        public uint renderingLayerMask { get; set; } = 1;

        public Material sharedMaterial
        {
            get => _shared.Length > 0 ? _shared[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_shared.Clone();
            set { _shared = (Material[])value.Clone(); _instanced = false; }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set => sharedMaterial = value;
        }

        /// <summary>The first read replaces the shared materials with copies owned by this renderer.</summary>
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    _shared = _shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    _instanced = true;
                }
                return (Material[])_shared.Clone();
            }
            set => sharedMaterials = value;
        }

        protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The world-space box around the local bounds' eight corners.</summary>
        public Bounds bounds => transform.WorldBounds(LocalBounds);
    }

    public partial class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh != null ? mesh.bounds : base.LocalBounds;
            }
        }
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        protected override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds;
    }

    public partial class LineRenderer : Renderer
    {
        private readonly List<Vector3> _positions = new List<Vector3>();

        /// <summary>Grows the line to hold the index, as setting positionCount first would.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            while (_positions.Count <= index) _positions.Add(Vector3.zero);
            _positions[index] = position;
        }
    }
}
