// Stand-in for DOTween (DG.Tweening): tweens a value from its getter to an end value over a time,
// driven each frame by the player loop through a hidden object, with easing, loops, update and
// complete callbacks, targets, Kill and IsActive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist in this stub, and every one but Linear and InQuint, Unset included,
    /// runs as OutQuad.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InQuint }
    public enum LoopType { Restart, Yoyo }

    public abstract partial class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal int Loops = 1;
        internal int CompletedLoops;
        internal LoopType LoopType;
        internal Ease EaseType = Ease.OutQuad;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        public bool active { get; internal set; } = true;
        private bool _complete;
        public object target { get; internal set; }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }

            if (complete)
            {
                Apply(EaseValue(LoopType == LoopType.Yoyo && Loops % 2 == 0 ? 0f : 1f));
                active = false;
                _complete = true;
                onComplete?.Invoke();
            }

            active = false;
        }

        public bool IsComplete() => _complete;

        internal abstract void Apply(float t);

        internal void ApplyEased(float t) { Apply(EaseValue(t)); }

        /// <summary>Advances by dt seconds; false once the tween is done.</summary>
        internal bool Step(float dt)
        {
            if (!active)
            {
                return false;
            }

            Elapsed += dt;
            while (true)
            {
                var done = Duration <= 0f || Elapsed >= Duration;
                var t = Duration <= 0f ? 1f : Mathf.Clamp01(Elapsed / Duration);
                var yoyoBack = LoopType == LoopType.Yoyo && CompletedLoops % 2 == 1;
                Apply(EaseValue(yoyoBack ? 1f - t : t));
                if (!done)
                {
                    onUpdate?.Invoke();
                    return true;
                }

                CompletedLoops++;
                if (Loops >= 0 && CompletedLoops >= Loops)
                {
                    onUpdate?.Invoke();
                    active = false;
                    _complete = true;
                    onComplete?.Invoke();
                    return false;
                }

                Elapsed = Duration > 0f ? Elapsed - Duration : 0f;
                if (Duration <= 0f)
                {
                    return true;
                }
            }
        }

        private float EaseValue(float t)
        {
            switch (EaseType)
            {
                case Ease.Linear: return t;
                case Ease.InQuint: return t * t * t * t * t;
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public abstract partial class Tweener : Tween
    {
    }

    /// <summary>A tween of one value: the start is read from the getter when the tween first runs.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _end;
        private readonly Func<T, T, float, T> _lerp;
        private bool _started;
        private T _start;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _lerp = lerp;
            Duration = duration;
        }

        internal override void Apply(float t)
        {
            if (!_started)
            {
                _start = _getter();
                _started = true;
            }

            _setter(_lerp(_start, _end, t));
        }
    }

    public static partial class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenComponent _component;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new ValueTweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        internal static Tweener To<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var tween = Add(new ValueTweener<T>(getter, setter, endValue, duration, lerp));
            tween.target = target;
            return tween;
        }

        /// <summary>Kills the tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = 0;
            foreach (var tween in Tweens.ToArray())
            {
                // Only the target is compared here; DOTween's Kill also matches a tween by the id
                // given with SetId.
                if (!tween.active || !Equals(tween.target, targetOrId)) continue;
                tween.Kill(complete);
                killed++;
            }

            return killed;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            // A fresh stand-in world has destroyed the old driver; its tweens went with it.
            if (_component == null)
            {
                Tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _component = go.AddComponent<DOTweenComponent>();
            }

            Tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) { Tweens.Remove(tween); }

        /// <summary>
        /// The stand-in reset forgets the driver and its tweens: one made while the old world was
        /// being destroyed (a tween started by an OnDisable) would outlive it without running.
        /// </summary>
        internal static void ResetStandIn()
        {
            Tweens.Clear();
            _component = null;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in Tweens.ToArray())
            {
                bool running;
                try
                {
                    running = tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween whose target is gone is dropped.
                    Debug.LogWarning("DOTween: a tween was killed because it threw: " + e.Message);
                    running = false;
                }

                if (!running)
                {
                    Tweens.Remove(tween);
                }
            }
        }
    }

    /// <summary>The hidden object whose Update drives every tween.</summary>
    public partial class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            // Every tween here runs on Time.deltaTime in Update. DOTween also offers late, fixed
            // and timescale-independent updates through SetUpdate.
            DOTween.Update(Time.deltaTime);
        }
    }

    public static partial class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.Loops = loops == 0 ? 1 : loops;
            t.LoopType = loopType;
            return t;
        }
    }

    public static partial class TweenExtensions
    {
        /// <summary>
        /// A null tween throws here, while DOTween's IsActive gives false for null.
        /// </summary>
        public static bool IsActive(this Tween t) => t.active;
    }
}
