/*
 * Follows a sequence of UnityEventReference entries in order by binding a callback to only the
 * current one at a time. Each callback unbinds the finished event, advances the shared counter and
 * binds the next; after the last one, listening turns off. Check compares completion with
 * _eventFired, so when that is false the condition holds only while the sequence is unfinished.
 */
using ELNERA.BD.VR;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Condition/Events/ExternalEventListener")]
    public class ExternalEventListener : ConditionChecker, IEventListener
    {
        [SerializeField]
        private UnityEventReference[] _events;

        [SerializeField]
        private bool _eventFired = true;

        private bool _isListening;
        private int _completeEvents;

        public bool IsListening
        {
            get => _isListening;
            set => Internal_SetIsListening(value);
        }

        private UnityEventReference CurrentEvent => _events[_completeEvents];

        private bool EventsComplete()
        {
            return _completeEvents == _events.Length;
        }

        public override bool Check()
        {
            return EventsComplete() == _eventFired;
        }

        /// <summary>
        /// Only rewinds the counter; no binding is changed here.
        /// </summary>
        public void ResetEvent()
        {
            _completeEvents = 0;
        }

        private void Internal_SetIsListening(bool value)
        {
            // Returning on an unchanged value skips a repeated Bind or Unbind of the current
            // event.
            if (_isListening == value)
            {
                return;
            }

            _isListening = value;

            if (EventsComplete()) // If all events were complete, return
            {
                return;
            }

            if (_isListening)
            {
                CurrentEvent.Bind(OnEventComplete);
            }
            else
            {
                CurrentEvent.Unbind();
            }
        }
        
        private void OnEventComplete()
        {
            CurrentEvent.Unbind();
            _completeEvents++;

            if (!EventsComplete())
            {
                CurrentEvent.Bind(OnEventComplete);
            }
            else
            {
                // Sets the field instead of IsListening, since every event is complete and nothing
                // is left to unbind.
                _isListening = false;
            }
        }
    }
}
