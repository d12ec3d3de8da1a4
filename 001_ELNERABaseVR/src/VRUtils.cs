/*
 * Reads the active XR loader and headset and maps the loader to a VRPlatform. It also supplies
 * per-platform controller pose offsets. Platform is resolved again on every access, and
 * TryGetControllerOffset looks it up in OffsetMap. SetVREnabled starts or stops the loader and
 * subsystems.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Management;

namespace ELNERA.BaseVR
{
	public enum VRPlatform
	{
		None,
		Oculus,
		OpenVR,
		WindowsMR
	}
		
	public static class VRUtils
	{
		public const string OPEN_VR_LOADER = "OpenVRLoader";
		public const string OCULUS_LOADER = "OculusLoader";
		public const string WINDOWS_MR_LOADER = "WindowsMRLoader";

		private static readonly Dictionary<string, VRPlatform> PlatformMap = new()
		{
			{ OPEN_VR_LOADER, VRPlatform.OpenVR },
			{ OCULUS_LOADER, VRPlatform.Oculus },
			{ WINDOWS_MR_LOADER, VRPlatform.WindowsMR }
		};

		/// <summary>
		/// These values are the left-hand offsets; TryGetControllerOffset negates x for the right
		/// hand. OpenVR has no entry.
		/// </summary>
		private static readonly Dictionary<VRPlatform, PoseOffset> OffsetMap = new()
		{
			{
				VRPlatform.WindowsMR,
				new PoseOffset(new Vector3(0f, -0.0003f, 0.097f), Quaternion.Euler(-2.4f, 0f, 0f))
			},
			{
				VRPlatform.Oculus,
				new PoseOffset(new Vector3(-0.0069f, 0.0384f, 0.0373f), Quaternion.Euler(-40.7f, 0f, 0f))
			}
		};
		
		public static bool IsVRConnected()
		{
			return IsVRConnected(out _);
		}
		
		public static bool IsVRConnected(out InputDevice hmd)
		{
			hmd = InputDevices.GetDeviceAtXRNode(XRNode.Head);
			return hmd.isValid;
		}

		public static bool IsUserPresent()
		{
			if (IsVRConnected(out var hmd)) {
				// If the read fails, presence stays false, so the method returns false.
				hmd.TryGetFeatureValue(CommonUsages.userPresence, out var presence);
				return presence;
			}

			return false;
		}

		private static XRGeneralSettings Settings => XRGeneralSettings.Instance;
		
		private static XRManagerSettings Manager => Settings.Manager;
		
		public static XRLoader Loader => Manager.activeLoader;
		
		/// <summary>
		/// Matching is by the loader's type name; for example, a class named OculusLoader gives
		/// Oculus, and any unknown name gives None.
		/// </summary>
		public static VRPlatform Platform => Loader == null ? VRPlatform.None
			: PlatformMap.TryGetValue(Loader.GetType().Name, out var platform) ? platform : VRPlatform.None;
		
		public static InputDevice GetHeadset() {
			return InputDevices.GetDeviceAtXRNode(XRNode.Head);
		}
		
		public static bool TryGetControllerOffset(VRHand hand, out Vector3 position, out Quaternion rotation) {
			// For a platform with no entry, result is the default PoseOffset. The method then
			// returns false with a zero position and an all-zero quaternion, not identity. For
			// Oculus with the right hand, x becomes 0.0069.
			var success = OffsetMap.TryGetValue(Platform, out var result);
			position = result.Position;
			
			if(hand == VRHand.Right) {
				position.x *= -1;
			}
			
			rotation = result.Rotation;
			return success;
		}
		
		public static bool IsVREnabled() => XRGeneralSettings.Instance.Manager.activeLoader != null;

		public static async UniTask SetVREnabled(bool enable) {
			var manager = XRGeneralSettings.Instance.Manager;
			
			if(enable) {
				await manager.InitializeLoader();
				manager.StartSubsystems();
				//hacky, but enabling vr and disabling the previous one can cause the user to still move cameras
				//because there's a slight frame delay on enabling them
				await UniTask.Delay(500);
			} else {
				manager.StopSubsystems();
				manager.DeinitializeLoader();
			}
		}
	}
}
