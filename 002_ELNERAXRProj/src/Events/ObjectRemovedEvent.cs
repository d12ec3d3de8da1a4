using ELNERA.XRPlatform;
using UnityEngine;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when an object is removed from the edited scene; OldParent is where it was.
    /// </summary>
    public struct ObjectRemovedEvent : IEvent
    {
        public Transform Target { get; }
        public Transform OldParent { get; }

        public ObjectRemovedEvent(Transform target, Transform oldParent)
        {
            Target = target;
            OldParent = oldParent;
        }
    }
}
