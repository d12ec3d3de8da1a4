using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A line built point by point (a pen stroke, the teleport arc): each point has a normal that
    /// orients the ribbon there. Points are in world space, or in the local space of the world
    /// transform set with SetWorld. It is drawn while enabled.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class LineRender : MonoBehaviour
    {
        [SerializeField] private float _width = 0.01f;
        [SerializeField] private Color _color = Color.white;

        private MeshRenderer _renderer;

        public List<Vector3> Points { get; } = new List<Vector3>();
        public List<Vector3> Normals { get; } = new List<Vector3>();
        public Transform World { get; private set; }

        private MeshRenderer Renderer => _renderer != null ? _renderer : _renderer = GetComponent<MeshRenderer>();

        public Material Material => Renderer.material;

        private void OnEnable() => Renderer.enabled = true;

        private void OnDisable() => Renderer.enabled = false;

        public float Width
        {
            get => _width;
            set => _width = value;
        }

        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                Material.color = value;
            }
        }

        public void SetWorld(Transform world) => World = world;

        public void Clear()
        {
            Points.Clear();
            Normals.Clear();
        }

        public void AddPoint(Vector3 point) => AddPoint(point, Vector3.up);

        public void AddPoint(Vector3 point, Vector3 normal)
        {
            Points.Add(point);
            Normals.Add(normal);
        }

        /// <summary>Replaces the line; both lists must be as long.</summary>
        public void SetPoints(IEnumerable<Vector3> points, IEnumerable<Vector3> normals)
        {
            Clear();
            Points.AddRange(points);
            Normals.AddRange(normals);
        }
    }
}
