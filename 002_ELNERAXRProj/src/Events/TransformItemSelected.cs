using ELNERA.XRPlatform;
using UnityEngine;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when a selection change leaves exactly one object selected that was not selected
    /// before.
    /// </summary>
    public struct TransformItemSelected : IEvent
    {
        public Transform Target { get; }

        public TransformItemSelected(Transform target)
        {
            Target = target;
        }
    }
}
