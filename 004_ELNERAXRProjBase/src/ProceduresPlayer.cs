/*
 * Plays an XRProcedure step by step through an AnimationPlayer. Open flattens the procedure's
 * tasks into _steps, which holds only steps with a positive duration, and _currentStepIndex points
 * into that list. SetCurrentStep is the single path for moving between steps. It raises the task
 * and step events, opens the step's animation, asks the animation service to evaluate the
 * procedure around that step, and then either waits for the step's activation action in a
 * coroutine or plays. Listeners on the animation player are added on the first Open and removed on
 * close. The installers bind one instance for Zenject.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRProjBase
{
    public class ProceduresPlayer : MonoBehaviour, IProceduresPlayer
    {
        private IAnimationProcessorService _animService;
        
        [SerializeField]
        private AnimationPlayer _player;
        
        /// <summary>
        /// -1 means no step is selected; CurrentTask and CurrentStep return null for any index
        /// outside 0..Count-1.
        /// </summary>
        private int _currentStepIndex = -1;

        /// <summary>
        /// Set around player calls made by this class, so OnPlayerOpen can tell them apart from
        /// opens started elsewhere.
        /// </summary>
        private bool _wasInternalEvent;
        /// <summary>
        /// Non-null only while a wait coroutine is pending for the current step.
        /// </summary>
        private IActivationAction _activationAction;
        private readonly List<StepInfo> _steps = new();
        private Coroutine _waitRoutine;
        /// <summary>
        /// Set on play, so the next evaluate callback skips pre/post evaluation; every evaluate
        /// clears it.
        /// </summary>
        private bool _ignoreEvaluate = false;
        
        public IReadOnlyList<StepInfo> Steps => _steps;
        public XRProcedure Clip { get; private set; }
        public AnimationPlayer AnimationPlayer => _player;
        public ProcedureTask CurrentTask
        {
            get
            {
                if (!IsValidStep)
                {
                    return null;
                }
                return _steps[_currentStepIndex].Task;
            }
        }
        public TaskStep CurrentStep
        {
            get
            {
                if (!IsValidStep)
                {
                    return null;
                }
                return _steps[_currentStepIndex].Step;
            }
        }
        public bool AutoPlay { get; set; }
        public UnityEvent<TaskStep> OnChangeStep { get; } = new GenericEvent<TaskStep>();
        public UnityEvent<ProcedureTask> OnChangeTask { get; } = new GenericEvent<ProcedureTask>();
        public UnityEvent<XRProcedure> OnOpen { get; } = new GenericEvent<XRProcedure>();
        public UnityEvent OnClose { get; } = new UnityEvent();

        private bool IsValidStep => _currentStepIndex >= 0 && _currentStepIndex < _steps.Count;



        /// <summary>
        /// Zenject method injection. If no player was serialized, it falls back to an
        /// AnimationPlayer on the same GameObject.
        /// </summary>
        [Inject]
        public void Constructor(IAnimationProcessorService animService)
        {
            _animService = animService;

            if (_player == null)
            {
                _player = gameObject.GetComponent<AnimationPlayer>();
            }
        }


        /// <summary>
        /// Listeners are subscribed only when no procedure is open, so reopening never adds them
        /// twice. The index is reset to -1, so selecting step 0 counts as a task change and raises
        /// OnChangeTask; the first step is opened without playing.
        /// </summary>
        public void Open(XRProcedure procedure)
        {
            if (Clip != null)
            {
                Internal_Stop();
            }
            else
            {
                AddPlayerEvents();
            }
            
            Clip = procedure;
            OnOpen?.Invoke(procedure);
            _currentStepIndex = -1;
            
            CollectSteps();
            if (_steps.Count > 0)
            {
                SetCurrentStep(0, false);
            }
        }

        public void SeekTo(TaskStep currentStep)
        {
            // An unknown step gives -1, which SetCurrentStep ignores.
            int index = _steps.FindIndex(info => info.Step == currentStep);
            SetCurrentStep(index);
        }

        public void Next()
        {
            // At the last step this is out of range and does nothing; there is no wrap-around.
            SetCurrentStep(_currentStepIndex + 1);
        }

        public void Previous()
        {
            SetCurrentStep(_currentStepIndex - 1);
        }
        
        public void Close()
        {
            Internal_Close(true);
        }
        
        /// <summary>
        /// Rebuilds the list after the procedure changes. The current index is kept as it is, and
        /// the player is only closed or given its first animation.
        /// </summary>
        public void OnDataChanged()
        {
            CollectSteps();
            
            if (_steps.Count == 0)
            {
                _wasInternalEvent = true;
                _player.Close();
                _wasInternalEvent = false;
                return;
            }

            if (_player.Clip == null)
            {
                OpenAnimation(_steps[0]);
            }
        }

        /// <summary>
        /// Unsubscribes before closing the player, so the player's own events do not call back into
        /// this class. playerClose is false when the player has already moved to another clip.
        /// </summary>
        private void Internal_Close(bool playerClose)
        {
            RemovePlayerEvents();
            Internal_Stop();
            
            if (playerClose)
            {
                _player.Close();
            }
            
            Clip = null;
            OnClose?.Invoke();
        }

        private void Internal_Stop()
        {
            // Resets every collected step except the current one; with no current step, every step
            // is reset.
            foreach (StepInfo info in _steps)
            {
                TaskStep step = info.Step;
                if (step != CurrentStep)
                {
                    _animService.Reset(step);
                }
            }
        }

        /// <summary>
        /// Steps keep task order, then step order. Zero-length steps are left out, so SeekTo, Next
        /// and Previous cannot reach them.
        /// </summary>
        private void CollectSteps()
        {
            _steps.Clear();

            foreach (ProcedureTask task in Clip.Tasks)
            {
                foreach (TaskStep step in task.Steps)
                {
                    if (step.Duration > 0)
                    {
                        _steps.Add(new StepInfo(task, step));
                    }
                }
            }
        }

        private void PreAndPosExtrapolate(PlayerState state)
        {
            _animService.PreAndPostEvaluateProcedureSteps(Clip, CurrentStep, state);
        }

        /// <summary>
        /// Out-of-range indexes return before any event fires. For example, going from -1 to 0
        /// raises OnChangeTask and then OnChangeStep. Going from 0 to 1 within the same task raises
        /// only OnChangeStep. Re-selecting the same index still raises the step event and reopens
        /// the clip.
        /// </summary>
        private void SetCurrentStep(int index, bool play = true)
        {
            if (index < 0 || index >= _steps.Count)
            {
                return;
            }

            ProcedureTask prevTask = CurrentTask;
            _currentStepIndex = index;

            if (prevTask != CurrentTask)
            {
                TaskChanged();
            }
            
            // StepChanged cancels any pending wait before OpenClip may start a new one.
            StepChanged();
            OpenClip(play);
        }

        private void OpenClip(bool play)
        {
            OpenAnimation(CurrentStep);
            PreAndPosExtrapolate(new PlayerState(false, false));
            _activationAction = CurrentStep.ActivationAction;

            // With an activation action, playback starts when the action finishes, whatever play
            // says.
            if (_activationAction != null)
            {
                StartWaiting();
            }
            else if (play)
            {
                _player.Play();
            }
        }

        private void OpenAnimation(TaskStep step)
        {
            _wasInternalEvent = true;
            // Steps that share one animation keep the loaded clip instead of reopening it.
            if (_player.Clip != step.Target)
            {
                _player.Open(step);
            }
            _wasInternalEvent = false;
        }

        private void StartWaiting()
        {
            _waitRoutine = StartCoroutine(WaitAndPlayRoutine());
        }

        /// <summary>
        /// Polls IsDone once per frame. The fields are cleared before Play, so the OnPlayerPlay
        /// that follows finds no wait to cancel and does not cancel the finished action.
        /// </summary>
        private IEnumerator WaitAndPlayRoutine()
        {
            _activationAction.Begin();
            while (!_activationAction.IsDone)
            {
                yield return null;
            }
            
            _waitRoutine = null;
            _activationAction = null;

            _player.Play();
        }

        private void StepChanged()
        {
            OnChangeStep.Invoke(CurrentStep);
            CancelWait();
        }
        private void TaskChanged()
        {
            OnChangeTask.Invoke(CurrentTask);
        }



        private void CancelWait()
        {
            // Only a running wait is stopped and its action cancelled.
            if (_waitRoutine != null)
            {
                StopCoroutine(_waitRoutine);
                _activationAction.Cancel();
                _waitRoutine = null;
                _activationAction = null;
            }
        }
        
        private void AddPlayerEvents()
        {
            _player.OnOpen.AddListener(OnPlayerOpen);
            _player.OnPlay.AddListener(OnPlayerPlay);
            _player.OnReachClipEnd.AddListener(OnPlayerReachEnd);
            _player.OnEvaluate.AddListener(OnPlayerEvaluate);
            _player.OnStop.AddListener(OnPlayerStop);
        }
        private void RemovePlayerEvents()
        {
            _player.OnOpen.RemoveListener(OnPlayerOpen);
            _player.OnPlay.RemoveListener(OnPlayerPlay);
            _player.OnReachClipEnd.RemoveListener(OnPlayerReachEnd);
            _player.OnEvaluate.RemoveListener(OnPlayerEvaluate);
            _player.OnStop.RemoveListener(OnPlayerStop);
        }

        /// <summary>
        /// An open not started by this class means another clip was loaded into the player. The
        /// procedure closes without closing the player again.
        /// </summary>
        private void OnPlayerOpen(XRAnimation anim)
        {
            if (!_wasInternalEvent && Clip != null)
            {
                Internal_Close(false);
            }
        }
        /// <summary>
        /// Playing cancels any pending wait and rebuilds the step list. If nothing valid is
        /// selected, it jumps to the first step.
        /// </summary>
        private void OnPlayerPlay()
        {
            _ignoreEvaluate = true;
            CancelWait();
            CollectSteps();
            
            if (!IsValidStep)
            {
                SetCurrentStep(0);
            }
        }
        private void OnPlayerReachEnd()
        {
            // Example with 4 steps: from index 1, AutoPlay moves to 2 and plays. From index 3, the
            // modulo gives 0, so the first step opens without playing and the procedure stops at
            // its start.
            int nextIndex = (_currentStepIndex + 1) % Steps.Count;
            if (AutoPlay)
            {
                SetCurrentStep(nextIndex, nextIndex != 0);
            }
        }
        
        /// <summary>
        /// Resets the other steps' animations and returns to the first step without playing.
        /// </summary>
        private void OnPlayerStop()
        {
            Internal_Stop();
            SetCurrentStep(0, false);
        }
        
        /// <summary>
        /// A seek cancels any pending activation wait. Pre/post evaluation runs on seeks or while
        /// not playing, except on the first evaluate after a play.
        /// </summary>
        private void OnPlayerEvaluate(float time, PlayerState state)
        {
            if (state.Seek)
            {
                CancelWait();
            }

            if (!_ignoreEvaluate)
            {
                if (state.Seek || !state.IsPlaying)
                {
                    PreAndPosExtrapolate(state);
                }
            }
            _ignoreEvaluate = false;
        }
    }
    
    public class ProceduresPlayerInstaller<TPlayer> : MonoInstaller
        where TPlayer : MonoBehaviour, IProceduresPlayer
    {
        [SerializeField]
        private TPlayer _player;
        
        public override void InstallBindings()
        {
            // The same serialized instance answers requests for both the interface and the
            // concrete type.
            Container.Bind(typeof(IProceduresPlayer), typeof(TPlayer)).FromInstance(_player);
        }
    }
    
    /// <summary>
    /// Non-generic subclass, because Unity cannot add a generic MonoBehaviour type as a component.
    /// </summary>
    public class ProceduresPlayerInstaller : ProceduresPlayerInstaller<ProceduresPlayer>
    {
    }
}
