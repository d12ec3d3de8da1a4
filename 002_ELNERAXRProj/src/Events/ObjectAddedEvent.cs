using ELNERA.XRPlatform;
using UnityEngine;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when an object is added to the edited scene.
    /// </summary>
    public struct ObjectAddedEvent : IEvent
    {
        public Transform Target { get; }

        public ObjectAddedEvent(Transform target)
        {
            Target = target;
        }
    }
}
