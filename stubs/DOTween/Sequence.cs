// Stand-in for DOTween's Sequence: tweens placed one after another (Append) or side by side (Join),
// played as one tween.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed partial class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastStart;

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        internal void Place(Tween tween, float start)
        {
            // The sequence plays its tweens; they no longer run on their own.
            DOTween.Remove(tween);
            _items.Add((start, tween));
            Duration = Mathf.Max(Duration, start + tween.Duration);
        }

        public Sequence Append(Tween tween)
        {
            _lastStart = Duration;
            Place(tween, _lastStart);
            return this;
        }

        public Sequence Join(Tween tween)
        {
            Place(tween, _lastStart);
            return this;
        }

        internal override void Apply(float t)
        {
            var time = t * Duration;
            foreach (var (start, tween) in _items)
            {
                if (time < start) continue;
                var local = tween.Duration <= 0f ? 1f : Mathf.Clamp01((time - start) / tween.Duration);
                tween.ApplyEased(local);
            }
        }
    }

    public static partial class DOTween
    {
        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }
    }
}
