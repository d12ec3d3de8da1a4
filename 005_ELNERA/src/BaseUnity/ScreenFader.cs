/*
 * Fades a UI Graphic's alpha using DOTween. The graphic starts fully transparent; FadeIn tweens
 * alpha to 0 and FadeOut tweens it to 1. Both use the serialized duration unless a duration is
 * passed in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseUnity
{
    [RequireComponent(typeof(Graphic))]
    public class ScreenFader : MonoBehaviour
    {
        [SerializeField]
        private float _fadeDuration = 0.5f;

        private Graphic _graphic;
        private Tweener _tween;

        private void Awake()
        {
            _graphic = GetComponent<Graphic>();

            var colorAux = _graphic.color;
            colorAux.a = 0;
            _graphic.color = colorAux;
        }

        public void FadeIn()
        {
            FadeIn(_fadeDuration);
        }
        public void FadeIn(float duration)
        {
            Internal_Fade(0, duration);
        }

        public void FadeOut()
        {
            FadeOut(_fadeDuration);
        }
        public void FadeOut(float duration)
        {
            Internal_Fade(1, duration);
        }
        
        private void Internal_Fade(float alpha, float duration)
        {
            // Killing the running tween first stops two fades from competing over the same color.
            _tween?.Kill();
            _tween = _graphic.DOFade(alpha, duration);
        }
    }
}
