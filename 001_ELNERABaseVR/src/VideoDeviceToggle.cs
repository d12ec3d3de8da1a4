/*
 * Drives the camera selection UI. It fills a dropdown with the video service's device names and
 * passes the chosen index to the service. Optional buttons open the dropdown on desktop or switch
 * cameras on mobile. Zenject injects the dependencies before Start wires the UI, and in offline
 * mode the whole object is turned off instead. Changes to the service's mode or to video on/off
 * re-check whether the mobile switch button should show.
 */
using Photon.Pun;
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.BaseVR
{
	public class VideoDeviceToggle : MonoBehaviour
	{
		public bool HideDropdownOnValueChange = false;
		[FormerlySerializedAs("_devicesDropdown")]
		public TMP_Dropdown DevicesDropdown;

		[CanBeNull]
		[FormerlySerializedAs("_toggleCameraButton")]
		[FormerlySerializedAs("_mobileToggleCameraButton")]
		public Button MobileToggleCameraButton;
		[CanBeNull][FormerlySerializedAs("_showDropdownButton")]
		public Button ShowDropdownButton;


		private bool _offlineMode;
		private ICallServiceVideo _serviceVideo;

		[Inject]
		public void Constructor(ICallServiceVideo serviceVideo, [Inject(Id = "NetworkOfflineMode")] bool offlineMode)
		{
			_offlineMode = offlineMode;
			_serviceVideo = serviceVideo;

			_serviceVideo.OnChangeMode += _ => UpdateMobileToggleStatus();
			_serviceVideo.OnToggleVideo += _ => UpdateMobileToggleStatus();
		}

		private void Start()
		{
			if (_offlineMode)
			{
				gameObject.SetActive(!_offlineMode);
				return;
			}

			var availableDevices = _serviceVideo.DeviceNames.ToList();
			DevicesDropdown.ClearOptions();
			// Option indices follow the order of DeviceNames, and ChangeVideoSource passes that
			// same index on as the device index.
			DevicesDropdown.AddOptions(availableDevices);
			DevicesDropdown.onValueChanged.AddListener(ChangeVideoSource);

			if (ShowDropdownButton != null)
			{
				ShowDropdownButton.onClick.AddListener(ShowDevicesDropdown);
				// Shown only off mobile and with two or more devices, so a machine with one webcam
				// keeps the button hidden.
				ShowDropdownButton.gameObject.SetActive(Application.isMobilePlatform == false && availableDevices.Count > 1);
			}

			if (MobileToggleCameraButton != null)
			{
				MobileToggleCameraButton.onClick.AddListener(_serviceVideo.SwitchCameraForMobile);
				UpdateMobileToggleStatus();
			}
		}

		private void UpdateMobileToggleStatus()
		{
			if (MobileToggleCameraButton != null)
			{
				// Reads PhotonNetwork.OfflineMode live rather than the injected flag. The button
				// shows only on mobile, in camera mode, with local video on.
				var status = !PhotonNetwork.OfflineMode &&
				             Application.isMobilePlatform &&
							 _serviceVideo.Mode == VideoMode.Camera &&
				             _serviceVideo.IsLocalVideoEnabled;

				MobileToggleCameraButton.gameObject.SetActive(status);
			}
		}

		private void ChangeVideoSource(int deviceIndex)
		{
			_serviceVideo.ChangeVideoDevice(deviceIndex);
			if (HideDropdownOnValueChange)
			{
				// Hide closes the option list, and turning the object off keeps the dropdown
				// hidden until ShowDevicesDropdown turns it back on.
				DevicesDropdown.Hide();
				DevicesDropdown.gameObject.SetActive(false);
			}
		}

		private void ShowDevicesDropdown()
		{
			DevicesDropdown.gameObject.SetActive(true);
			DevicesDropdown.Show();
		}
	}
}
