/*
 * A procedure step that plays one target animation, optionally after an activation action. Its
 * duration is the target's duration, or 0 without a target.
 */
using ELNERA.XRProjBase.Internal;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class TaskStep : ProcedureData
    {
        [CanBeNull]
        [SerializeField]
        private XRAnimation _target;
        
        [SerializeField]
        private StepActivationAction _activationAction;
        [CanBeNull]
        public StepActivationAction ActivationAction
        {
            get => _activationAction;
            set => _activationAction = value;
        }
        
        
        [CanBeNull]
        public virtual XRAnimation Target
        {
            get => _target;
            set => _target = value;
        }
        /// <summary>
        /// Reads the field, not the virtual Target, so an override of Target does not change
        /// Duration.
        /// </summary>
        public override float Duration => _target != null ? _target.Duration : 0;
        
        
        /// <summary>
        /// Converting a step to XRAnimation yields its Target, which may be null.
        /// </summary>
        public static implicit operator XRAnimation(TaskStep step) => step.Target;
    }

    public static class TaskStepExtension
    {
        /// <summary>
        /// Returns the step for chaining, as in Create&lt;TaskStep&gt;().SetTarget(anim).
        /// </summary>
        public static TaskStep SetTarget(this TaskStep step, XRAnimation target)
        {
            step.Target = target;
            return step;
        }
    }
}
