// Stand-in for UnityEngine's 2D physics: bodies and colliders keep their values; rays are tested
// against the colliders' bounds in the xy plane. No simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            // Unity applies a force at the next physics step. Here the velocity changes at once.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }

        /// <summary>
        /// Unity moves the body at the next physics step. Here the transform moves at once.
        /// </summary>
        public void MovePosition(Vector2 position) { transform.position = position; }
    }

    public partial class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                var t = transform;
                var lossy = t.lossyScale;
                // Rotation is ignored here, unlike Unity's bounds, which enclose the rotated
                // shape.
                return new Bounds(t.position, new Vector3(size.x * Mathf.Abs(lossy.x), size.y * Mathf.Abs(lossy.y), 0f));
            }
        }
    }

    public partial struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Collider2D collider { get; set; }
    }

    public partial class Collision2D
    {
        public Collider2D collider { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public partial struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public partial class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var ray = new Ray(new Vector3(origin.x, origin.y, 0f), new Vector3(direction.x, direction.y, 0f));
            var hits = new List<RaycastHit2D>();
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                var b = collider.bounds;
                b.Expand(new Vector3(0, 0, 0.0002f));
                if (b.IntersectRay(ray, out var d) && d <= distance)
                    hits.Add(new RaycastHit2D { point = ray.GetPoint(Mathf.Max(d, 0f)), distance = Mathf.Max(d, 0f), collider = collider, normal = -((Vector2)ray.direction) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
