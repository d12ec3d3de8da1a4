/*
 * Drives a full-screen loading overlay through a DisplayGroup: it shows or hides it, sets the
 * background's opacity and writes a status line, localized or as given. The async variants start
 * the fade and then wait for the tween's length, so callers can await the screen being fully shown
 * or hidden.
 */
using System;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using ELNERA.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    public class LoadingScreen : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _statusText;
        [FormerlySerializedAs("_backgorund")] [SerializeField] private Image _background;

        private DisplayGroup _display;
        private RectTransform _rectTransform;

        /// <summary>
        /// Found on first access instead of in Awake, so Show or Hide work even when called before
        /// Awake.
        /// </summary>
        private DisplayGroup Display
        {
            get
            {
                if (_display == null)
                    _display = GetComponent<DisplayGroup>();

                return _display;
            }
        }

        public bool IsFullyVisible => Display.IsFullyVisible;
        public bool IsVisible => Display.FadeIn;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Show(float opacity = 1f)
        {
            // Only the background alpha changes; for example, Show(0.5f) keeps its colour at half
            // opacity while the status text stays as it is.
            _background.color = _background.color.SetA(opacity);
            Display.Show();
        }

        public UniTask ShowAsync(float opacity = 1f)
        {
            // Show runs first and goes through Display, which fills _display before ShowTweenTime
            // is read from it.
            Show(opacity);
            // Waits in Update-loop time for the fade's length; it doesn't poll IsFullyVisible.
            return UniTask.Delay(TimeSpan.FromSeconds(_display.ShowTweenTime), false, PlayerLoopTiming.Update);
        }

        public UniTask HideAsync()
        {
            Hide();
            return UniTask.Delay(TimeSpan.FromSeconds(_display.HideTweenTime), false, PlayerLoopTiming.Update);
        }

        public void Hide()
        {
            Display.Hide();
        }

        /// <summary>
        /// With localize true the text goes through SetLocalizedText; with false it is written as
        /// given.
        /// </summary>
        public void SetStatus(string status, bool localize = true)
        {
            if (!localize)
                _statusText.text = status;
            else
                _statusText.SetLocalizedText(status);
        }
    }
}
