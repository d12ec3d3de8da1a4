/*
 * Plays a pooled animation when a trigger condition enters and ends it when the condition exits.
 * Awake registers the condition, and OnDestroy removes it and returns any active player to the
 * pool. On exit the loop is switched off, the current pass may finish, an exit clip may play, and
 * then the player is returned. The _exiting flag and the player reference keep overlapping enter
 * and exit calls from starting twice.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [RequireComponent(typeof(TriggerObject))]
    [XRAddComponentMenu(typeof(TriggerObject))]
    public class TriggerAnimation : XRComponent
    {
        [SerializeField]
        TriggerCondition _condition = new TriggerCondition();
        [SerializeField]
        XRAnimation _clip = null;
        [SerializeField]
        bool _loop = false;
        [SerializeField]
        TriggerAnimationExitBehaviour _exitBehaviour = TriggerAnimationExitBehaviour.None;
        [SerializeField]
        bool _completeLoopOnExit = true;
        [SerializeField]
        XRAnimation _exitClip = null;

        TriggerObject _trigger = null;
        string _conditionId = null;
        AnimationPlayer _player = null;
        // bool flag to prevent multiple simultaneous exit calls 
        bool _exiting = false;

        public XRAnimation Animation
        {
            get => _clip;
            set => _clip = value;
        }

        public bool Loop
        {
            get => _loop;
            set => _loop = value;
        }
        
        public TriggerAnimationExitBehaviour ExitBehaviour
        {
            get => _exitBehaviour;
            set => _exitBehaviour = value;
        }
        
        public bool CompleteLoopOnExit
        {
            get => _completeLoopOnExit;
            set => _completeLoopOnExit = value;
        }
        
        public XRAnimation ExitClip
        {
            get => _exitClip;
            set => _exitClip = value;
        }

        public TriggerCondition Condition => _condition;

        void Awake()
        {
            _trigger = GetComponent<TriggerObject>();
            Register();
        }

        void Register()
        {
            // Any earlier registration is removed first, so registering again leaves only one.
            RemoveCondition();

            _conditionId = _trigger.RegisterCondition(_condition, OnEnter, OnExit);
        }
        
        void OnDestroy()
        {
            RemoveCondition();
            if (_player != null)
                Exit();
        }

        void RemoveCondition()
        {
            if (!string.IsNullOrEmpty(_conditionId))
                _trigger.RemoveCondition(_conditionId);
        }

        void OnEnter()
        {
            // Enter is ignored while a player is still held, which includes the whole exit
            // sequence, since _player is cleared only in Exit.
            if (_player != null || _clip == null)
                return;

            // The loop setting is passed when the player is taken from the pool.
            _player = SingletonBehaviour<AnimationPlayerPool>.Instance.Get(_clip, _loop);
            _player.Play();
            // exit flag is reset when player is opened
            _exiting = false;
        }
        async void OnExit()
        {
            if (_player == null || _exiting)
                return;

            _exiting = true;
            // Looping is switched off so that the wait below can end when the current pass
            // finishes.
            _player.Loop = false;

            // Without CompleteLoopOnExit the exit clip or the release happens straight away,
            // cutting the current pass short.
            if (_completeLoopOnExit)
                await WaitWhileIsPlaying();
            
            if (_exitBehaviour == TriggerAnimationExitBehaviour.PlayClip
                && _exitClip != null)
            {
                // The same pooled player is reused for the exit clip.
                _player.Open(_exitClip);
                _player.Play();
                await WaitWhileIsPlaying();
            }
            
            Exit();
        }

        void Exit()
        {
            // Returns the player to the pool and clears the reference, which lets the next enter
            // start a new one.
            SingletonBehaviour<AnimationPlayerPool>.Instance.Dispose(_player);
            _player = null;

            _exiting = false;
        }

        async UniTask WaitWhileIsPlaying()
        {
            // Polled once per Update until the player stops playing.
            await UniTask.WaitWhile(() => _player.IsPlaying, PlayerLoopTiming.Update);
        }
    }
}
