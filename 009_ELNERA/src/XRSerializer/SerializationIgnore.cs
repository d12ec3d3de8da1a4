using UnityEngine;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Keeps its object, and everything under it, out of the saved tree.
    /// </summary>
    public class SerializationIgnore : MonoBehaviour
    {
    }
}
