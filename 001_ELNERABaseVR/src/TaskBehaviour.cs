/*
 * Binds a MonoBehaviour to a ProcedureTask: Awake subscribes its virtual stage hooks to the task's
 * events and listens for task changes on the ProcedureManager instance. Tooltip managers found
 * among its children are initialized with this behaviour, enabled when the procedure changes to
 * this task and disabled when it leaves it. Subclasses override the hooks; the base OnComplete and
 * OnBack chain into OnExit and the others do nothing.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public class TaskBehaviour : MonoBehaviour
    {
        [SerializeField, FormerlySerializedAs("Task")] private ProcedureTask _task;
        [SerializeField] private List<ConditionChecker> _completeConditions;
        
        public ProcedureTask Task
        {
            get => _task;
            set => _task = value;
        }

        protected TooltipManager[] TooltipManagers { get; private set; }

        /// <summary>
        /// Task must be assigned before Awake, since its events are read here.
        /// </summary>
        protected virtual void Awake()
        {
            TooltipManagers = GetComponentsInChildren<TooltipManager>();
            // One already-initialized manager sets this flag and empties the array, so managers
            // just initialized here are dropped too; e.g. with three children and one initialized,
            // two get Init(this) and none are managed.
            bool hasInitializedThis = false;
            for (int i = 0; i < TooltipManagers.Length; ++i)
            {
                if (!TooltipManagers[i].IsInitialized)
                {
                    TooltipManagers[i].Init(this);
                }
                else
                {
                    hasInitializedThis = true;
                }
            }
            
            // Tooltips already initialized elsewhere are not managed by this behaviour
            if (hasInitializedThis)
            {
                TooltipManagers = new TooltipManager[0];
            }

            Task.OnStart.AddListener(OnStart);
            Task.OnComplete.AddListener(OnComplete);
            Task.OnReset.AddListener(OnReset);
            Task.OnForward.AddListener(OnForward);
            Task.OnBack.AddListener(OnBack);
            Task.OnForwardComplete.AddListener(OnForwardComplete);
            ProcedureManager.Instance.OnChangeTask += OnChangeTask;
        }

        /// <summary>
        /// from is tested first, so a change whose from and to are both this task disables the
        /// tooltips and does not re-enable them.
        /// </summary>
        private void OnChangeTask(ProcedureTask from, ProcedureTask to, ChangeTaskReason reason)
        {
            if (from == _task)
            {
                DisableTooltip();
            } 
            else if (to == _task)
            {
                EnableTooltip();
            }
        }
        
        protected virtual async UniTask OnReset()
        {
            // noop 
        }

        protected virtual async UniTask OnForward(int transitionIndex)
        {
            // noop    
        }
        
        protected virtual async UniTask OnStart() {} // noop
        /// <summary>
        /// Because completion and going back both chain into OnExit, an OnExit override runs on
        /// either path unless an override skips the base call.
        /// </summary>
        protected virtual async UniTask OnComplete(int transitionIndex) { await OnExit(); }
        protected virtual async UniTask OnExit() {} // noop
        protected virtual async UniTask OnBack(int parentIndex) { await OnExit(); }
        protected virtual async UniTask OnForwardComplete(int transitionIndex) {} // noop

        /// <summary>
        /// The default transition and every existing transition are given this one condition list,
        /// replacing whatever each had.
        /// </summary>
        public void ApplyConditions(List<ConditionChecker> conditions)
        {
            Task.DefaultTransitionConditions = conditions;
            foreach (var transition in Task.Transitions)
            {
                transition.Conditions = conditions;
            }
        }

        private void EnableTooltip()
        {
            foreach (var manager in TooltipManagers)
            {
                // Managers already enabled are skipped so Enable runs only on ones that are off;
                // DisableTooltip has no such check.
                if (manager.IsEnabled) continue;
                manager.Enable();
            }
        }

        private void DisableTooltip()
        {
            foreach (var manager in TooltipManagers)
            {
                manager.Disable();
            }
        }

        protected virtual void OnValidate()
        {
            if (_task != null)
            {
                // E.g. a task named DoorTask gives the object the name DoorBehaviour; Replace acts
                // on every occurrence.
                name = _task.name.Replace("Task", "Behaviour");
            }
        }
    }
}
