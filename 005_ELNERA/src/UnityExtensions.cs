using UnityEngine;

namespace ELNERA
{
    public static class UnityExtensions
    {
        /// <summary>True when the component's GameObject has the tag; an empty tag matches nothing.</summary>
        public static bool MatchTag(this Component component, string tag)
        {
            return !string.IsNullOrEmpty(tag) && component.gameObject.CompareTag(tag);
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
    
    }
}
