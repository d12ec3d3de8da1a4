/*
 * Plays one XRAnimation through the injected processor service. Open sets the clip and rewinds to
 * 0, Play and Pause switch IsPlaying, and each Update while playing advances Time by the frame's
 * delta and evaluates the clip there. Stop, Close, a replacing Open and each loop ask the service
 * to reset what the clip changed. Every transition raises its own event. Construct must run before
 * anything evaluates or resets, since both go through the service.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Plays one <see cref="XRAnimation"/>: each frame while playing, the time advances and the
    /// animation is evaluated at it; at the end it loops or stops there.
    /// </summary>
    public class AnimationPlayer : MonoBehaviour, IAnimationPlayer
    {
        /// <summary>
        /// Set only by Construct, and used by Evaluate and Internal_Reset, so the player must be
        /// injected before it plays, seeks or resets.
        /// </summary>
        private IAnimationProcessorService _animService;

        public XRAnimation Clip { get; private set; }
        /// <summary>
        /// Position in seconds. Update and Seek keep it between 0 and Clip.Duration.
        /// </summary>
        public float Time { get; private set; }
        public bool IsPlaying { get; private set; }
        /// <summary>
        /// When true, reaching the end resets the clip and starts again at 0 instead of pausing.
        /// </summary>
        public bool Loop { get; set; }

        public UnityEvent<XRAnimation> OnOpen { get; } = new GenericEvent<XRAnimation>();
        public UnityEvent OnClose { get; } = new UnityEvent();
        public UnityEvent OnPrePlay { get; } = new UnityEvent();
        public UnityEvent OnPlay { get; } = new UnityEvent();
        public UnityEvent OnPause { get; } = new UnityEvent();
        public UnityEvent OnStop { get; } = new UnityEvent();
        public UnityEvent OnReachClipEnd { get; } = new UnityEvent();
        public UnityEvent<float, PlayerState> OnEvaluate { get; } = new GenericEvent<float, PlayerState>();

        [Inject]
        public void Construct(IAnimationProcessorService animService)
        {
            _animService = animService;
        }

        /// <summary>
        /// Opening another animation resets the one open before.
        /// </summary>
        public void Open(XRAnimation clip)
        {
            // The old clip is reset while it is still Clip, so it can restore what it changed.
            // IsPlaying is left as it was, so a playing player goes on with the new clip from 0.
            if (Clip != null)
            {
                Internal_Reset();
            }

            Clip = clip;
            Time = 0f;
            OnOpen.Invoke(clip);
        }

        public void Close()
        {
            if (Clip == null)
            {
                return;
            }

            // Reset runs before Clip is cleared, because Internal_Reset passes Clip to the
            // service.
            Internal_Reset();
            Clip = null;
            OnClose.Invoke();
        }

        /// <summary>
        /// From the end of the animation, playing starts again at 0.
        /// </summary>
        public void Play()
        {
            if (Clip == null || IsPlaying)
            {
                return;
            }

            // Fires before any rewind, so listeners still see the old Time.
            OnPrePlay.Invoke();
            // With a 5 s clip, a pause at 5 restarts from 0, while a pause at 3 resumes at 3.
            if (Time >= Clip.Duration)
            {
                Time = 0f;
            }

            IsPlaying = true;
            OnPlay.Invoke();
        }

        public void Pause()
        {
            if (!IsPlaying)
            {
                return;
            }

            IsPlaying = false;
            OnPause.Invoke();
        }

        /// <summary>
        /// Stops at 0 and puts back what the animation changed.
        /// </summary>
        public void Stop()
        {
            // Runs with or without a clip and always fires OnStop. It does not fire OnPause.
            IsPlaying = false;
            Time = 0f;
            if (Clip != null)
            {
                Internal_Reset();
            }

            OnStop.Invoke();
        }

        /// <summary>
        /// Jumps to a time, kept between 0 and the animation's duration, and evaluates it there.
        /// </summary>
        public void Seek(float time)
        {
            if (Clip == null)
            {
                return;
            }

            // With a 4 s clip, Seek(-1) evaluates at 0 and Seek(9) at 4. The clip is evaluated
            // even while paused.
            Time = Mathf.Clamp(time, 0f, Clip.Duration);
            Evaluate(new PlayerState(IsPlaying, true));
        }

        private void Update()
        {
            if (!IsPlaying || Clip == null)
            {
                return;
            }

            var duration = Clip.Duration;
            Time += UnityEngine.Time.deltaTime;
            if (Time < duration)
            {
                Evaluate(new PlayerState(true));
                return;
            }

            // The overshoot is clamped so the last frame evaluates exactly at the end: with
            // duration 2, 1.98 + 0.05 becomes 2.
            Time = duration;
            Evaluate(new PlayerState(true));
            if (Loop)
            {
                // The reset follows the final evaluation. The next frame evaluates at its delta,
                // not at 0.
                Internal_Reset();
                Time = 0f;
            }
            else
            {
                // Without Loop, playback pauses at the end with Time equal to duration, so a later
                // Play rewinds.
                IsPlaying = false;
                OnPause.Invoke();
            }

            // Fires at every end reached, whether looping or not.
            OnReachClipEnd.Invoke();
        }

        /// <summary>
        /// Update and Seek both evaluate here, so OnEvaluate listeners hear of every evaluation.
        /// </summary>
        private void Evaluate(PlayerState state)
        {
            _animService.Evaluate(Clip, Time, state);
            OnEvaluate.Invoke(Time, state);
        }

        private void Internal_Reset()
        {
            _animService.Reset(Clip);
        }
    }
}
