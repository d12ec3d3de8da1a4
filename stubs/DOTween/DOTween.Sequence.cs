// Stand-in for DOTween sequences and transform shortcuts: a sequence plays its tweens one after
// another (Append) or together with the previous one (Join), on the same player-loop driver.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract partial class Tween
    {
        internal void ApplyNormalized(float t) { Apply(EaseValue(t)); }
    }

    public sealed partial class Sequence : Tween
    {
        private readonly List<(Tween tween, float start)> _children = new List<(Tween, float)>();
        private float _lastStart;

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        public Sequence Append(Tween tween) => Insert(Duration, tween);

        public Sequence Join(Tween tween) => Insert(_lastStart, tween);

        private Sequence Insert(float start, Tween tween)
        {
            DOTween.Detach(tween);
            _children.Add((tween, start));
            _lastStart = start;
            Duration = Mathf.Max(Duration, start + tween.Duration);
            return this;
        }

        internal override void Apply(float t)
        {
            var elapsed = t * Duration;
            foreach (var (tween, start) in _children)
            {
                if (elapsed < start) continue;
                tween.ApplyNormalized(tween.Duration <= 0f ? 1f : Mathf.Clamp01((elapsed - start) / tween.Duration));
            }
        }
    }

    public static partial class DOTween
    {
        public static Sequence Sequence() => (Sequence)AddTween(new Sequence());

        private static Tween AddTween(Tween tween)
        {
            if (_component == null)
            {
                Tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _component = go.AddComponent<DOTweenComponent>();
            }

            Tweens.Add(tween);
            return tween;
        }

        /// <summary>A tween put into a sequence is driven by the sequence only.</summary>
        internal static void Detach(Tween tween) { Tweens.Remove(tween); }
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.position, v => target.position = v, endValue, duration);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var start = target.rotation;
            return DOTween.To(() => 0f, t => target.rotation = Quaternion.Slerp(start, endValue, t), 1f, duration);
        }
    }

    public static partial class DOTweenModuleUI
    {
        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
            => DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
    }
}
