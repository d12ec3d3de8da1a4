/*
 * Waits for a list of EventDefinition items to complete strictly in order, polling the current one
 * every frame while the component is enabled. Update drives VerifyEvents, which moves a shared
 * counter past every consecutively complete event and disables the component once all are done;
 * Check reports that finished state. StartListening resets the counter before enabling, so the
 * sequence can be run again.
 */
using System.Collections.Generic;
using ELNERA.BD.VR;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [UnityEngine.AddComponentMenu("ELNERA/Condition/Events/EventsListener")]
    public class EventsListener : ConditionChecker, IEventListener
    {
        [SerializeField] private List<EventDefinition> _events;
        [SerializeField] private UnityEventReference _event;
        
        private int _raisedEvents;
        /// <summary>
        /// With an empty list this is true from the start, so Check passes and the first Update
        /// disables the component.
        /// </summary>
        private bool Fired => _raisedEvents == _events.Count;

        public bool IsListening
        {
            get => this.enabled;
            set => this.enabled = value;
        }

        public void StartListening()
        {
            ResetEvent();
            this.enabled = true;
        }

        void Update()
        {
            VerifyEvents();
        }

        private void VerifyEvents()
        {
            if (Fired)
            {
                IsListening = false;
                return;
            }
            if(CheckCurrentEvent())
            {
                _raisedEvents++;
                if (_raisedEvents == _events.Count)
                {
                    IsListening = false;
                    return;
                }
                // Recursion lets several already complete events pass in one frame; it stops at
                // the first incomplete event or at the count check above, so the index never goes
                // past the list.
                VerifyEvents();
            }
        }

        private bool CheckCurrentEvent()
        {
            return _events[_raisedEvents].IsComplete();
        }

        public override bool Check()
        {
            return Fired;
        }

        public void ResetEvent()
        {
            _raisedEvents = 0;
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, so it starts
        /// disabled and does not poll until StartListening.
        /// </summary>
        private void Reset()
        {
            this.enabled = false;
        }
    }
}
