using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Holds a procedure step until its condition is met in a trigger (the player's head or an
    /// object inside it). The hint settings say how the procedure hints point the user to it.
    /// </summary>
    public class TriggerActivationAction : StepActivationAction
    {
        [SerializeField]
        private TriggerObject _trigger;

        [SerializeField]
        private TriggerCondition _condition = new TriggerCondition();

        [SerializeField]
        private bool _hints = true;

        [SerializeField]
        private bool _highlightObject = true;

        [SerializeField]
        private bool _useArrowPointer = true;

        [SerializeField]
        private bool _highlightArea = true;

        [SerializeField]
        private AreaHighlightMode _areaMode;

        private string _conditionId;
        private bool _isDone;

        public TriggerObject Trigger
        {
            get => _trigger;
            set => _trigger = value;
        }

        public TriggerCondition Condition => _condition;

        public bool Hints
        {
            get => _hints;
            set => _hints = value;
        }

        public bool HighlightObject
        {
            get => _highlightObject;
            set => _highlightObject = value;
        }

        public bool UseArrowPointer
        {
            get => _useArrowPointer;
            set => _useArrowPointer = value;
        }

        public bool HighlightArea
        {
            get => _highlightArea;
            set => _highlightArea = value;
        }

        public AreaHighlightMode AreaMode
        {
            get => _areaMode;
            set => _areaMode = value;
        }

        public override bool IsDone => _isDone;

        /// <summary>
        /// Hints point at the condition's target object only for conditions that use one.
        /// </summary>
        public bool HintsOnTarget() => _hints && _condition.IsUsingTarget();

        public bool DoHighlightTrigger() => _hints && _highlightArea;

        /// <summary>
        /// Waits for the condition from now on; without a trigger the step never activates.
        /// </summary>
        public override void Begin()
        {
            Cancel();
            _isDone = false;
            if (_trigger != null)
            {
                _conditionId = _trigger.RegisterCondition(_condition, OnConditionMet);
            }
        }

        public override void Cancel()
        {
            if (_conditionId != null && _trigger != null)
            {
                _trigger.RemoveCondition(_conditionId);
            }

            _conditionId = null;
        }

        private void OnConditionMet()
        {
            _isDone = true;
            Cancel();
        }
    }
}
