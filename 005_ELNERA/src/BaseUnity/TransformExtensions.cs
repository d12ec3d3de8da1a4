using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Gives the transform the source's world position and rotation and its local scale.
        /// </summary>
        public static void CopyTransformation(this Transform transform, Transform source)
        {
            transform.SetPositionAndRotation(source.position, source.rotation);
            transform.localScale = source.localScale;
        }
    }
}
