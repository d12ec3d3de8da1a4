// Stand-in for UnityEngine.Collider and its shapes, Rigidbody and Collision: shapes give their
// world bounds (a box from its own size, a mesh collider from its mesh, the MeshFilter's when added) and
// answer rays against those bounds; a rigidbody keeps its values and moves only when told to.
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The world-space box around the shape's local bounds.</summary>
        public Bounds bounds => transform.WorldBounds(LocalBounds);

        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        /// <summary>A ray that starts inside the bounds hits at its origin.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var b = bounds;
            if (!b.IntersectRay(ray, out var distance) || distance > maxDistance)
                return false;

            distance = Mathf.Max(distance, 0f);
            var point = ray.GetPoint(distance);
            var offset = point - b.center;
            var ext = b.extents;
            var rel = new Vector3(ext.x > 0 ? Mathf.Abs(offset.x) / ext.x : 0, ext.y > 0 ? Mathf.Abs(offset.y) / ext.y : 0, ext.z > 0 ? Mathf.Abs(offset.z) / ext.z : 0);
            var normal = rel.x >= rel.y && rel.x >= rel.z ? new Vector3(Mathf.Sign(offset.x), 0, 0)
                : rel.y >= rel.z ? new Vector3(0, Mathf.Sign(offset.y), 0) : new Vector3(0, 0, Mathf.Sign(offset.z));
            hitInfo = new RaycastHit { point = point, normal = normal, distance = distance, collider = this };
            return true;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Bounds LocalBounds => new Bounds(center, size);
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        /// <summary>As under Unity, a mesh collider added to an object with a MeshFilter takes the filter's mesh.</summary>
        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            if (go.TryGetComponent(out MeshFilter filter)) sharedMesh = filter.sharedMesh;
        }

        protected override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds;
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public Vector3 worldCenterOfMass => transform.position;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>Changes the velocity at once, as one physics step would.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
    }

    public partial struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public partial class Collision
    {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }
}
