using ELNERA.XRPlatform;
using UnityEngine;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when an object is removed from the edited scene; Parent is where it was.
    /// </summary>
    public struct ObjectRemovedEvent : IEvent
    {
        public Transform Target { get; }
        public Transform Parent { get; }

        public ObjectRemovedEvent(Transform target, Transform parent)
        {
            Target = target;
            Parent = parent;
        }
    }
}
