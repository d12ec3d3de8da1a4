/*
 * Drives a blinking highlight on an Image through a looping DOTween fade, keeping a single tween
 * in _highlightTween so that switching on or off kills and replaces the running animation.
 */
using DG.Tweening;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Adds a highlighted animation to an image
    /// </summary>
    public class Highlighter : MonoBehaviour
    {
        /// <summary>
        /// Seconds for one fade in or out; a full blink in and back takes twice this, for example 1
        /// second at the default 0.5.
        /// </summary>
        [SerializeField]
        private float _blinkFrequency = 0.5f;

        [SerializeField]
        private Image _highlightImage;

        private Tween _highlightTween;


        protected virtual void Awake()
        {
            _highlightImage.SetAlpha(0f);
        }

        public void SetColor(Color color)
        {
            _highlightImage.color = color;
        }

        public void SetHighlight(bool on)
        {
            if (on)
            {
                this.HighlightOn();
                return;
            }

            this.HighlightOff();
        }

        protected void HighlightOn()
        {
            _highlightImage.enabled = true;
            // Alpha restarts at zero so each activation fades in from invisible, and a loop count
            // of -1 repeats the yoyo forever.
            _highlightImage.SetAlpha(0f);

            _highlightTween?.Kill();

            _highlightTween = _highlightImage
                .DOFade(1f, _blinkFrequency)
                .SetLoops(-1, LoopType.Yoyo);
        }

        protected void HighlightOff()
        {
            _highlightTween?.Kill();

            _highlightTween = _highlightImage
                .DOFade(0f, 0.15f)
                .OnComplete(() => _highlightImage.enabled = false);
        }

        private void Reset()
        {
            _highlightImage = GetComponent<Image>();
        }
    }
}
