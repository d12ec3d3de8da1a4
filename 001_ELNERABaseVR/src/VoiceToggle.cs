/*
 * Keeps a mute toggle in step with the call service's audio state, where isOn means muted. Update
 * polls IsAudioMuted and resyncs the toggle without notifying whenever the two differ. The icon is
 * tinted while the injected local voice player is speaking. In offline mode the object is turned
 * off before any subscription is made.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.BaseVR
{
	[RequireComponent(typeof(Toggle))]
	[RequireComponent(typeof(Image))]
	public class VoiceToggle : MonoBehaviour
	{
		[SerializeField]
		private Sprite _voiceMuteIcon;
		[SerializeField]
		private Sprite _voiceActiveIcon;
		[SerializeField]
		private Color _muteIconColor = Color.white;
		[SerializeField]
		private Color _speakingIconColor = new Color(.35f, .82f, .82f);

		public Image Icon { get; private set; }
		public Toggle Toggle { get; private set; }


		[Inject]
		private ICallService _callService;
		[Inject]
		private IXRVoicePlayer _localVoicePlayer;
		[Inject (Id = "NetworkOfflineMode")]
		private bool _offlineMode;


		private void Awake()
		{
			Icon = GetComponent<Image>();
			Toggle = GetComponent<Toggle>();
			Icon.color = _muteIconColor;
			Toggle.onValueChanged.AddListener(ToggleMute);
		}

		private void Start()
		{
			if (_offlineMode)
			{
				this.gameObject.SetActive(false);
				return;
			}

			UpdateState();

			_callService.OnAudioBlocked += CallService_OnAudioBlocked;
		}

		private void Update()
		{
			// Polling picks up mute changes made elsewhere, because no mute event is subscribed
			// to.
			if (_callService.IsAudioMuted != Toggle.isOn)
			{
				UpdateState();
			}

			// Runs every frame after any UpdateIcon call, so the speaking tint wins over the muted
			// color even while muted.
			Icon.color = _localVoicePlayer.IsSpeaking ? _speakingIconColor : _muteIconColor;
		}

		private void OnDestroy()
		{
			_callService.OnAudioBlocked -= CallService_OnAudioBlocked;
		}

		private void ToggleMute(bool isMute)
		{
			// If we want to turn audio off
			// else we want to turn it ON
			_callService.ToggleAudio(!isMute);
			UpdateIcon();
		}

		private void UpdateState()
		{
			Toggle.SetIsOnWithoutNotify(_callService.IsAudioMuted);
			UpdateIcon();
		}

		private void UpdateIcon()
		{
			Icon.sprite = _callService.IsAudioMuted ? _voiceMuteIcon : _voiceActiveIcon;
			
			if (_callService.IsAudioMuted)
			{
				Icon.color = _muteIconColor;
			}
		}

		private void CallService_OnAudioBlocked(bool isBlocked)
		{
			if (isBlocked)
			{
				// Setting isOn notifies listeners when the value changes, so ToggleMute turns
				// audio off through the service before the toggle becomes non-interactive.
				Toggle.isOn = true;
			}

			Toggle.interactable = !isBlocked;
		}
	}
}
