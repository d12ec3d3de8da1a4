using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The direct children, in sibling order.
        /// </summary>
        public static IEnumerable<Transform> GetChildren(this Transform transform)
        {
            for (var i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i);
        }

        /// <summary>
        /// The names from below root down to the transform ("Body/Arm"), as Transform.Find takes them.
        /// </summary>
        public static string GetNamePath(this Transform transform, Transform root)
        {
            var path = transform.name;
            for (var parent = transform.parent; parent != null && parent != root; parent = parent.parent)
                path = parent.name + "/" + path;
            return path;
        }

        /// <summary>
        /// Puts the transform at its parent's origin, unturned and unscaled.
        /// </summary>
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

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
