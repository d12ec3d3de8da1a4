// Stand-in for UnityEngine.Rigidbody2D: no physics simulation; the body's centre of mass is its object's position.
namespace UnityEngine
{
    public partial class Rigidbody2D : Component
    {
        public Vector2 worldCenterOfMass => transform.position;
    }
}
