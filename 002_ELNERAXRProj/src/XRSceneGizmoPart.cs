/*
 * Represents one pickable piece of the orientation gizmo, drawn manually and faded by angle. Awake
 * keeps the mesh and a material copy, then removes the renderer components so the part appears
 * only through Draw. SetupAxis places axis parts, UpdateFade hides parts turned near forward, and
 * SetSelected swaps color while keeping the fade.
 */
using UnityEngine;
namespace ELNERA.XRProj
{
    [RequireComponent(typeof(BoxCollider))]
    public class XRSceneGizmoPart : MonoBehaviour
    {
        private static readonly int ColorProperty = Shader.PropertyToID("_Color");
        [SerializeField]
        private float _fadeAngle = 30;
        [SerializeField]
        private Color _selectedColor = Color.yellow;
        private Color _color = Color.white;
        /// <summary>
        /// Kept so SetSelected can reapply the current fade after changing color.
        /// </summary>
        private float _alpha = 1;
        [SerializeField]
        private Vector3 _direction;
        private Material _material;
        private Collider _collider;
        private Transform _transform;
        private Mesh _mesh;
        public Vector3 Direction => _direction; 
        protected virtual void Awake()
        {
            _transform = transform;
            _collider = GetComponent<Collider>();
            var renderer = GetComponent<Renderer>();
            var meshFilter = GetComponent<MeshFilter>();
            _material = renderer.material;
            _mesh = meshFilter.sharedMesh;
            Destroy(renderer);
            Destroy(meshFilter);
        }
        public void SetupAxis(Vector3 direction, Color color)
        {
            name = direction.ToString();
            _direction = direction;
            _color = color;
            // A unit direction puts the part half a unit from the center, with its local back
            // pointing along the direction in the parent's space.
            _transform.localPosition = direction / 2;
            _transform.localRotation = Quaternion.FromToRotation(Vector3.back, direction);
        }
        public void Draw(Camera cam)
        {
            Graphics.DrawMesh(_mesh, _transform.localToWorldMatrix, _material, gameObject.layer, cam);
        }
        public void UpdateFade()
        {
            // Parts whose direction is zero never fade.
            if (_direction.sqrMagnitude <= 0)
                return;
            float angle = Vector3.Angle(_transform.forward, Vector3.forward);
            // Alpha rises from 0 at angle 0 to 1 at _fadeAngle; with the default 30, an angle of
            // 15 gives 0.5, and picking is enabled only above that.
            float alpha = Mathf.InverseLerp(0, _fadeAngle, angle);
            _collider.enabled = alpha > 0.5f;
            SetAlpha(alpha);
        }
        public bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            return _collider.enabled && _collider.Raycast(ray, out hit, float.PositiveInfinity);
        }
        public bool CheckCollider(Collider hit)
        {
            return hit == _collider;
        }
        private void SetAlpha(float alpha)
        {
            var color = GetColor();
            color.a = alpha;
            _alpha = alpha;
            SetColor(color);
        }
        private Color GetColor()
        {
            return _material.GetColor(ColorProperty);
        }
        private void SetColor(Color color)
        {
            _material.SetColor(ColorProperty, color);
        }
        public void SetSelected(bool selected)
        {
            // A part never given SetupAxis keeps white as its unselected color.
            var color = selected ? _selectedColor : _color;
            color.a = _alpha;
            SetColor(color);
        }
    }
}
