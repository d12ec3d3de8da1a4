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

        /// <summary>
        /// Moves and turns the transform (a player's rig) so that what lies at the target pose in
        /// it comes to lie at the content pose: seen from the rig, the content appears where the
        /// target was.
        /// </summary>
        public static void MakeContentAppearAt(this Transform transform, Vector3 contentPosition, Quaternion contentRotation,
                                               Vector3 targetPosition, Quaternion targetRotation)
        {
            var turn = contentRotation * Quaternion.Inverse(targetRotation);
            transform.SetPositionAndRotation(contentPosition + turn * (transform.position - targetPosition), turn * transform.rotation);
        }
    }
}
