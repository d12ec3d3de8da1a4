using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Marks a group of renderer copies that draw the outline of an object; with OutlineOnly the
    /// object's inside is not filled. Enabling the component shows the outline.
    /// </summary>
    public class OutlineGroup : MonoBehaviour
    {
        public bool OutlineOnly = true;
    }
}
