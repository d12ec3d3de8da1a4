/*
 * Polls its checkers every frame and acts as an edge detector over their combined result, firing
 * onBegin when they start to hold and onEnd when they stop.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    public class ConditionEvent : MonoBehaviour
    {
        [SerializeField] private UnityEvent _onBegin;
        [SerializeField] private UnityEvent _onEnd;
        [SerializeField] private ConditionChecker[] _conditions;

        /// <summary>
        /// Starts false, so a match on the first frame fires onBegin; an empty array makes All
        /// true, so onBegin fires once.
        /// </summary>
        private bool _isMatching;
        
        void Update()
        {
            var matches = _conditions.All();

            if (matches != _isMatching)
            {
                if (matches)
                {
                    _onBegin.Invoke();
                }
                else
                {
                    _onEnd.Invoke();
                }
                
                _isMatching = matches;
            }
        }
    }
}
