/*
 * Base for helpers that switch on and off as conditions change. While enabled, Update checks
 * ActivateConditions each frame and calls OnActivate or OnDeactivate only when the state changes.
 * Disable deactivates at once if needed and stops the checks. Init only stores the owning task.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public abstract class TooltipManager : MonoBehaviour
    {
        [SerializeField, FormerlySerializedAs("ActivateConditions")] 
        private List<ConditionChecker> _activateConditions;
        
        private bool _wasActive;
        private TaskBehaviour _owner;

        protected List<ConditionChecker> ActivateConditions
        {
            get => _activateConditions;
            set => _activateConditions = value;
        }

        public bool IsEnabled { get; private set; }
        public bool IsActive => _wasActive;

        public bool IsInitialized => _owner != null;
        
        public void Init(TaskBehaviour owner)
        {
            _owner = owner;
        }
        
        public virtual void Enable()
        {
            IsEnabled = true;
        }
        
        public virtual void Disable()
        {
            IsEnabled = false;
            if (_wasActive)
            {
                OnDeactivate();
            }
            _wasActive = false;
        }
        
        protected virtual void Update()
        {
            if (!IsEnabled)
                return;
            
            // The hooks fire once per transition, not every frame. ShouldActivate may be evaluated
            // twice in the same frame.
            if (_wasActive && !ShouldActivate())
            {
                _wasActive = false;
                OnDeactivate();
            }
            else if (!_wasActive && ShouldActivate())
            {
                _wasActive = true;
                OnActivate();
            }
        }

        protected virtual bool ShouldActivate()
        {
            // Activation depends on All() over the condition list; subclasses can override this.
            return ActivateConditions.All();
        }

        protected abstract void OnActivate();
        protected abstract void OnDeactivate();
    }
}
