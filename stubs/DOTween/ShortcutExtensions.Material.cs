// Stand-in for DOTween's material shortcuts: colour, opacity and float properties tweened by the player loop, and DOKill.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOColor(this Material target, Color endValue, float duration) => DOColor(target, endValue, "_Color", duration);

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return DOTween.To(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.To(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, Mathf.LerpUnclamped);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static partial class DOTween
    {
        /// <summary>Tweens a rotation to the given Euler angles.</summary>
        public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
        {
            // This stub slerps toward one quaternion made from the end angles, while DOTween
            // interpolates the Euler angles themselves, so the path between the same two rotations
            // can differ.
            return Add(new ValueTweener<Quaternion>(getter, setter, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped));
        }
    }
}
