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

        /// <summary>Puts the transform at its parent's origin: no local offset, turn or scale.</summary>
        public static void Zero(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// The world bounds of every renderer under the transform, itself included; with none, an
        /// empty box at its position.
        /// </summary>
        public static Bounds CalculateRenderBounds(this Transform transform)
        {
            var renderers = transform.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0) return new Bounds(transform.position, Vector3.zero);
            var bounds = renderers[0].bounds;
            for (var i = 1; i < renderers.Length; i++) bounds.Encapsulate(renderers[i].bounds);
            return bounds;
        }
    

        /// <summary>Puts the transform and everything under it on the layer.</summary>
        public static void SetLayerRecursivelly(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach (Transform child in transform) child.SetLayerRecursivelly(layer);
        }
    }
}
