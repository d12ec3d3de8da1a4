using UnityEngine;
using Random = UnityEngine.Random;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Spawn location within an area.
    /// </summary>
    public class RectArea : MonoBehaviour
    {
        /// <summary>
        /// The size, on the XZ plane, of the spawn area.
        /// </summary>
        public Vector2 Size = Vector2.one;

        /// <summary>
        /// Returns a random position within the size of this rectangle area.
        /// </summary>
        /// <returns></returns>
        public Vector3 RandomPosition()
        {
            // A Size of (2, 4) gives x in [-1, 1] and z in [-2, 2] around this transform; height
            // is always the transform's.
            var half = Size / 2;
            float x = Random.Range(-half.x, half.x);
            float z = Random.Range(-half.y, half.y);
            return transform.position + new Vector3(x, 0, z);
        }

        private void OnDrawGizmosSelected()
        {
            // 1) Make gizmo color red
            Gizmos.color = Color.red;

            // 2) Create a wireframe box with dimensions that represent this rect
            Gizmos.DrawWireCube(transform.position, new Vector3(Size.x, 0.01f, Size.y));
        }
    }
}
