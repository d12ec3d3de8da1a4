// Stand-in for Transform's component-wise vector overloads.
namespace UnityEngine
{
    public partial class Transform
    {
        public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));
        public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));
    }
}
