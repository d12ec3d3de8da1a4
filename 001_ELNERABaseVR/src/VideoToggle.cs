/*
 * Runs the camera on/off toggle. It stays hidden until the call service is connected, video is
 * allowed and a camera can be used. Switching it turns video on or off in the service and on the
 * local player's head. Service events are mirrored back into the toggle without firing its
 * listener again. The icon sprite and color always follow the toggle's isOn value.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.BaseVR
{
	[RequireComponent(typeof(Toggle))]
	[RequireComponent(typeof(Image))]
	public class VideoToggle : MonoBehaviour
	{
		[SerializeField]
		private Sprite _muteIcon;
		[SerializeField]
		private Sprite _activeIcon;
		[SerializeField]
		private Color _muteColor = Color.white;
		[SerializeField]
		private Color _activeColor = Color.green;

		[Inject]
		private ICallService _callService;
		[Inject]
		private ICallServiceVideo _videoService;
		[Inject]
		private LazyInject<IPlayerController> _lazyLocalPlayer;

		private Image _image;
		private Toggle _toggle;


		private void Awake()
		{
			_image = GetComponent<Image>();
			_toggle = GetComponent<Toggle>();
		}

		private void Start()
		{
			// So that it only appears after we connected to the room..
			gameObject.SetActive(false);

			// May turn the object straight back on if the call is already connected; otherwise
			// OnJoinChannel runs the check again later.
			Internal_CheckCameraCapabilities();
			// Starts the toggle off without calling ToggleCamera, so the service is not told to
			// disable video.
			Internal_SetStateWithoutNotify(false);

			// Listeners are attached only after the initial state is set, so that setup does not
			// call the services.
			_toggle.onValueChanged.AddListener(ToggleCamera);
			_callService.OnJoinChannel += CallService_OnJoinChannel;
			_videoService.OnVideoBlocked += VideoService_OnVideoBlocked;
			_videoService.OnToggleVideo += Internal_SetStateWithoutNotify;
		}

		private void OnDestroy()
		{
			_callService.OnJoinChannel -= CallService_OnJoinChannel;
			_videoService.OnVideoBlocked -= VideoService_OnVideoBlocked;
			_videoService.OnToggleVideo -= Internal_SetStateWithoutNotify;
		}

		public void ToggleCamera(bool shouldEnable)
		{
			// isOn already holds the new value when the listener runs, so the icon updates before
			// the services are called.
			UpdateToggleState();

			_videoService.ToggleVideo(shouldEnable);
			// Value resolves the local player on first use, which is after this lazy binding can
			// find it.
			_lazyLocalPlayer.Value.Head.ToggleUserVideoCamera(shouldEnable);
		}

		private void VideoService_OnVideoBlocked(bool blocked)
		{
			// Blocking turns the toggle off silently and makes it non-interactive. Unblocking
			// makes it interactive again but leaves it off.
			if(blocked)
			{
				Internal_SetStateWithoutNotify(false);
			}
			_toggle.interactable = !blocked;
		}

		private void CallService_OnJoinChannel(string channelName, uint uid, int elapsed)
		{
			Internal_CheckCameraCapabilities();
		}

		private void Internal_CheckCameraCapabilities()
		{
			// If on a mobile, always show the camera button since we can switch it on the fly
			// Otherwise make sure there are devices
			var shouldEnable = _callService.IsConnected &&
			    _callService.DisableVideo == false &&
			    (_videoService.DeviceNames.Count >= 1 || Application.isMobilePlatform);

			gameObject.SetActive(shouldEnable);
		}

		private void Internal_SetStateWithoutNotify(bool state)
		{
			_toggle.SetIsOnWithoutNotify(state);
			UpdateToggleState();
		}

		private void UpdateToggleState()
		{
			bool isOn = _toggle.isOn;
			_image.sprite = isOn ? _activeIcon : _muteIcon;
			_image.color = isOn ? _activeColor : _muteColor;
		}
	}
}
