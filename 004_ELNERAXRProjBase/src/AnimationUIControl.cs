/*
 * Base class for UI controls of an animation player. It binds overridable hooks to the player's
 * play, pause, stop and evaluate events so that subclasses only override the hooks they need. The
 * execution order of -1 runs its Unity callbacks before scripts with the default order.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [DefaultExecutionOrder(-1)]
    public abstract class AnimationUIControl : TimelineUIControl<IAnimationPlayer, XRAnimation>
    {
        protected virtual void OnPlay()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnEvaluate(float time, PlayerState state)
        {
        }

        /// <summary>
        /// Called by the base class from OnOpen, so these hooks receive events only while a clip is
        /// open.
        /// </summary>
        protected override void AddExtraPlayerEvents()
        {
            Player.OnPlay.AddListener(OnPlay);
            Player.OnPause.AddListener(OnPause);
            Player.OnStop.AddListener(OnStop);
            Player.OnEvaluate.AddListener(OnEvaluate);
        }
        
        /// <summary>
        /// Removing the same method groups works because Unity matches listeners by target and
        /// method.
        /// </summary>
        protected override void RemoveExtraPlayerEvents()
        {
            Player.OnPlay.RemoveListener(OnPlay);
            Player.OnPause.RemoveListener(OnPause);
            Player.OnStop.RemoveListener(OnStop);
            Player.OnEvaluate.RemoveListener(OnEvaluate);
        }
    }
}
