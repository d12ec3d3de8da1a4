// Stand-in for Unity's trigger events: after each frame's FixedUpdate, a trigger collider and
// another enabled collider whose bounds overlap, one of the two under a Rigidbody, both get
// OnTriggerEnter on the first frame they overlap, OnTriggerStay on the frames after while they
// still do, and OnTriggerExit on the first frame they no longer do (or one of them is gone). No
// other physics is simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Physics
    {
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void SimulateTriggers()
        {
            var colliders = Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (var other in colliders)
                {
                    if (other == trigger || (other.isTrigger && other.GetInstanceID() < trigger.GetInstanceID()))
                    {
                        continue;
                    }

                    if ((trigger.attachedRigidbody != null || other.attachedRigidbody != null)
                        && trigger.bounds.Intersects(other.bounds))
                    {
                        now.Add((trigger, other));
                    }
                }
            }

            var previous = _touching;
            _touching = now;
            foreach (var pair in now.Where(p => !previous.Contains(p)))
            {
                Send(pair, "OnTriggerEnter");
            }

            foreach (var pair in now.Where(previous.Contains))
            {
                Send(pair, "OnTriggerStay");
            }

            foreach (var pair in previous.Where(p => !now.Contains(p)))
            {
                Send(pair, "OnTriggerExit");
            }
        }

        internal static void ResetTriggers()
        {
            _touching = new HashSet<(Collider, Collider)>();
        }

        private static void Send((Collider, Collider) pair, string message)
        {
            var (a, b) = pair;
            if (a != null && b != null)
            {
                a.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
                b.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
            else if (a != null)
            {
                a.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            }
            else if (b != null)
            {
                b.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
