using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Marks an object that the editor never deletes alone (a scene's root, a part of a prefab
    /// instance); it still goes with an ancestor that is deleted.
    /// </summary>
    public class DontDeleteSelf : MonoBehaviour
    {
    }
}
