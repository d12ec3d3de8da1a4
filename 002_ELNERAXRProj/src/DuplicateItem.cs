using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Marks an object that the editor may duplicate (a library object, a timeline).
    /// </summary>
    public class DuplicateItem : MonoBehaviour
    {
    }
}
