/*
 * UI base that enables and disables a control against an injected timeline player. The non-generic
 * class lets callers toggle any control without knowing its player type. The generic class
 * subscribes to the player's open and close events, adds extra events while a clip is open, and
 * dims the CanvasGroup and blocks input while none is open. Awake runs the enable path once, so a
 * clip already open at startup is picked up straight away.
 */
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class TimelineUIControl : MonoBehaviour
    {
        bool _isEnabled = true;
        
        protected abstract void OnEnabled();
        protected abstract void OnDisabled();
        
        public void SetEnabled(bool enable)
        {
            _isEnabled = enable;
            if (enable)
                OnEnabled();
            else
                OnDisabled();
        }
    }

    public abstract class TimelineUIControl<TPlayer, TClip> : TimelineUIControl
        where TPlayer : ITimelinePlayer<TClip>
        where TClip : MonoBehaviour, IXRTimeline
    {
        [SerializeField]
        float _disabledAlpha = 0.5f;
        
        [Inject]
        TPlayer _player = default;
        
        CanvasGroup _group;
        bool _isInteractable;

        protected TPlayer Player => _player;

        protected virtual void Awake()
        {
            _group = GetComponent<CanvasGroup>();
            // The enable path runs from Awake, not from Unity's OnEnable, so it does not follow
            // the GameObject being activated.
            OnEnabled();
        }

        protected override void OnEnabled()
        {
            AddPlayerEvents();
            // A clip opened before this control woke up goes straight to OnOpen. Otherwise the
            // control starts dimmed and non-interactive.
            if (_player.Clip != null)
                OnOpen(_player.Clip);
            else
                SetInteractable(false);
        }

        protected override void OnDisabled()
        {
            if (_player != null) // preventing error when exiting game
            {
                RemovePlayerEvents();
                OnClose();
            }
            else
            {
                SetInteractable(false);
            }
        }

        /// <summary>
        /// Base overrides must call this so the extra player events and interactivity switch on
        /// together with the clip.
        /// </summary>
        protected virtual void OnOpen([NotNull] TClip clip)
        {
            AddExtraPlayerEvents();
            SetInteractable(true);
        }

        protected virtual void OnClose()
        {
            RemoveExtraPlayerEvents();
            SetInteractable(false);
        }

        void SetInteractable(bool enable)
        {
            // One chained assignment sets input blocking and interactability to the same value.
            _group.blocksRaycasts = _group.interactable = enable;
            // Full opacity when enabled, otherwise the serialized alpha, 0.5 by default.
            _group.alpha = enable ? 1f : _disabledAlpha;
        }

        void AddPlayerEvents()
        {
            _player.OnOpen.AddListener(OnOpen);
            _player.OnClose.AddListener(OnClose);
        }
        
        void RemovePlayerEvents()
        {
            _player.OnOpen.RemoveListener(OnOpen);
            _player.OnClose.RemoveListener(OnClose);
        }

        protected virtual void AddExtraPlayerEvents() {}
        protected virtual void RemoveExtraPlayerEvents() {}
    }
}
