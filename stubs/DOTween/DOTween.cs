// Stand-in for DOTween (DG.Tweening): tweens a value from its getter to an end value over a time,
// driven each frame by the player loop through a hidden object, with easing, loops, update and
// complete callbacks, and Kill.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuint, OutQuint, InOutQuint }
    public enum LoopType { Restart, Yoyo, Incremental }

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
                onComplete?.Invoke();
            }

            active = false;
        }

        public bool IsActive() => active;

        internal abstract void Apply(float t);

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
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - Mathf.Pow(1f - t, 5f);
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 5f) / 2f;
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

        private static Tweener Add(Tweener tween)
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
}
