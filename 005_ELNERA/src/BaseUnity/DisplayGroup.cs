/*
 * Fades a CanvasGroup's alpha in and out with DOTween, setting itself up once on Awake or on the
 * first Show or Hide. Show activates the object and tweens alpha to 1; only when that finishes
 * does it turn on raycast blocking and raise OnShow. Hide turns raycast blocking off at once,
 * tweens alpha to 0, then raises OnHide and may deactivate the object. Only one fade tween is kept
 * at a time, and it is killed before a new fade starts.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace ELNERA.BaseUnity {
    [RequireComponent(typeof(CanvasGroup))]
    public class DisplayGroup : MonoBehaviour{
      
        public float ShowTweenTime = 0.25f, HideTweenTime = 0.25f;
        public bool BlockRaycasts = true, StartVisible = false, DeactivateOnHide = false;
        public event Action OnShow, OnHide;

        private CanvasGroup _canvas;
        private Tween       _tween;
        private TweenCallback _onFadeIn;
        private TweenCallback _onFadeOut;
        private bool _initialized;

        /// <summary>
        /// Both read the live alpha, so both are false in the middle of a fade.
        /// </summary>
        public bool IsFullyVisible => GetAlpha() >= 1;
        public bool IsFullyHidden => GetAlpha() <= 0;
        /// <summary>
        /// Records the direction of the latest request, not whether the fade has finished.
        /// </summary>
        public bool FadeIn { get; private set; }

        public virtual void Awake() {
            Initialize();
        }

        private void Initialize() {
            if (_initialized)
                return;
            
            _canvas = this.GetComponent<CanvasGroup>();
            _canvas.blocksRaycasts = this.StartVisible && this.BlockRaycasts;
            _canvas.alpha = StartVisible ? 1 : 0;
            // A group that starts hidden with DeactivateOnHide starts inactive; otherwise it stays
            // active at alpha 0.
            this.gameObject.SetActive(StartVisible || !DeactivateOnHide);
            this._onFadeIn = OnFadeIn;
            this._onFadeOut = OnFadeOut;

            _initialized = true;
        }
        public void Show(bool pushForward) {
            if (pushForward)
                transform.SetAsLastSibling();
            
            Show();
        }

        public virtual void Show() {
            // Awake does not run on an inactive object, so Show may be the first call to set the
            // group up.
            Initialize();

            _canvas.enabled = true;
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            FadeIn             = true;
            // The duration scales with the distance left to go: at alpha 0.4 with ShowTweenTime
            // 0.25, the fade takes 0.6 × 0.25 = 0.15 s.
            float tweenPercent = 1 - _canvas.alpha;

            FadeTo(1, ShowTweenTime * tweenPercent, _onFadeIn);
        }

        public void Hide(bool pushBack) {
            if (pushBack)
                transform.SetAsFirstSibling();

            Hide();
        }

        public virtual void Hide() {
            Initialize();

            _canvas.enabled = true;

            // Input stops at the start of the fade, not at its end.
            _canvas.blocksRaycasts = false;

            FadeIn = false;
            // At alpha 0.4 with HideTweenTime 0.25, the fade takes 0.1 s; a group that is already
            // hidden gets a zero-length fade.
            float tweenPercent = _canvas.alpha;


            FadeTo(0, HideTweenTime * tweenPercent, _onFadeOut);
        }

        public void SetVisible(bool visible) {
            if (visible)
                Show();
            else
                Hide();
        }

        private void FadeTo(float value, float duration, TweenCallback tweenCallback) {
            if (Application.isPlaying) {
                // Killing the previous tween stops a Show and a Hide from fighting over alpha; the
                // interrupted fade's completion callback is not raised.
                _tween?.Kill();
                _tween = DOTween.To(GetAlpha, SetAlpha, value, duration)
                    .OnComplete(() => { tweenCallback?.Invoke(); });
            } else {
                SetAlpha(value);
                tweenCallback?.Invoke();
            }
        }

        protected virtual void OnFadeIn() {
            _canvas.blocksRaycasts = BlockRaycasts;
            OnShow?.Invoke();
        }

        protected virtual void OnFadeOut() {
            OnHide?.Invoke();

            if (DeactivateOnHide)
                gameObject.SetActive(false);
        }

        private float GetAlpha() {
            return _canvas.alpha;
        }

        /// <summary>
        /// Kills a running fade, so it cannot raise alpha again afterwards.
        /// </summary>
        public void HideImmediate() {
            Initialize();
            _tween?.Kill();
            _canvas.enabled = true;
            _canvas.blocksRaycasts = false;

            FadeIn = false;

            // Unlike Hide, this neither raises OnHide nor deactivates the object.
            SetAlpha(0f);
        }

        protected void SetAlpha(float alpha) {
            _canvas.alpha = alpha;
        }
    }
}
