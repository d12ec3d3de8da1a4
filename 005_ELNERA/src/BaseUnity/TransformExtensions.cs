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

        /// <summary>Puts the transform and everything under it on the layer.</summary>
        public static void SetLayerRecursivelly(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach (Transform child in transform) child.SetLayerRecursivelly(layer);
        }
    }
}
