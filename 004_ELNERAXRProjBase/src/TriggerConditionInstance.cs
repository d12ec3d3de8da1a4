/*
 * Pairs a TriggerCondition with begin and end callbacks and tracks whether the condition is
 * currently met.
 */
using System;

namespace ELNERA.XRProjBase
{
    public class TriggerConditionInstance
    {
        private bool _isMet;
        public TriggerCondition Condition { get; }
        public Action OnBegin { get; }
        public Action OnEnd { get; }

        public bool IsMet
        {
            get => _isMet;
            set => Internal_SetIsMet(value);
        }

        public TriggerConditionInstance(TriggerCondition condition, Action onBegin, Action onEnd)
        {
            Condition = condition;
            OnBegin = onBegin;
            OnEnd = onEnd;
        }

        private void Internal_SetIsMet(bool value)
        {
            // Callbacks fire only on a change. Setting true twice runs OnBegin once, and a later
            // false runs OnEnd. The state starts as false, so an initial false does nothing.
            if (_isMet != value)
            {
                _isMet = value;

                if (value)
                    OnBegin?.Invoke();
                else
                    OnEnd?.Invoke();
            }
        }
    }
}
