/*
 * Enables the tool while colliders with the chosen tag stay inside Trigger, and disables it when
 * one of them leaves, keeping a list of the matching colliders seen.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TriggerEventToolEnabler : ToolEnabler
    {
        [TagSelector] public string Tag = "Default";
        public BroadcastCollider Trigger;

        private readonly List<Collider> _triggers = new List<Collider>();

        protected override void Awake()
        {
            base.Awake();
            Trigger.TriggerStay += TriggerStay;
            Trigger.TriggerExit += TriggerExit;
        }

        /// <summary>
        /// Each frame, entries that compare equal to null, such as destroyed colliders, are
        /// removed, and disabled colliders are passed to TriggerExit.
        /// </summary>
        protected virtual void Update()
        {
            for (int i = 0; i < _triggers.Count; i++)
            {
                if (_triggers[i] == null)
                {
                    _triggers.RemoveAt(i);
                }
                else if (!_triggers[i].enabled)
                {
                    TriggerExit(_triggers[i]);
                }
            }
        }

        protected void TriggerStay(Collider other)
        {
            if (Match(other))
            {
                if (!_triggers.Contains(other))
                {
                    _triggers.Add(other);
                }

                // Called on every stay event, not only the first.
                Enable();
            }
        }

        protected void TriggerExit(Collider other)
        {
            if (Match(other))
            {
                if (_triggers.Contains(other))
                {
                    _triggers.Remove(other);
                }

                // Disables on any matching exit, even if other matching colliders remain in the
                // list.
                Disable();
            }
        }

        protected virtual bool Match(Collider other)
        {
            return other.MatchTag(Tag);
        }
    }
}
