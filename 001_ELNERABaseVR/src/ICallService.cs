/*
 * Declares the contract for a voice and video call service, split into three interfaces.
 * ICallServiceCore covers channel join and leave, the local uid, connection state and remote
 * users. ICallService extends it with mute and block state for audio. ICallServiceVideo handles
 * camera devices, external frames, mode and quality.
 */
using System;
using System.Collections.Generic;
using agora_gaming_rtc;
using JetBrains.Annotations;

namespace ELNERA.BaseVR
{
	public interface ICallService : ICallServiceCore
	{
		event OnVolumeIndicationHandler OnUsersSpeak;

		event Action<bool> OnAudioBlocked;
		event Action<bool> OnToggleAudio;

		bool IsAudioMuted { get; }
		bool IsAudioBlocked { get; }

		void ToggleAudio(bool enable);
		void BlockAudio(bool block);
	}

	public interface ICallServiceCore : IDisposable
	{
		event OnJoinChannelSuccessHandler OnJoinChannel;
		event OnLeaveChannelHandler OnLeaveChannel;

		event OnUserJoinedHandler OnRemoteUserJoin;
		event OnUserOfflineHandler OnRemoteUserLeave;

		/// <summary>
		/// Marked as possibly null, so callers must check before using it.
		/// </summary>
		[CanBeNull]
		string ChannelName { get; }
		uint LocalUid { get; }

		bool IsConnected { get; }
		bool IsConnecting { get; }
		bool DisableVideo { get; }

		IReadOnlyList<uint> RemoteUsers { get; }

		void JoinChannel(string channel);
		void LeaveChannel();
	}

	/// <summary>
	/// This interface does not extend ICallServiceCore, so holding a video service gives no access
	/// to channel state.
	/// </summary>
	public interface ICallServiceVideo {
		IReadOnlyList<string> DeviceNames { get; }

		event Action<bool> OnVideoBlocked;
		event Action<bool> OnToggleVideo;
		event Action<VideoMode> OnChangeMode;

		VideoMode Mode { get; set; }
		bool IsLocalVideoEnabled { get; }
		bool IsVideoBlocked { get; }

		int PushExternalVideoFrame(ExternalVideoFrame frame);
		void ToggleVideo(bool enable);
		void BlockVideo(bool block);
		void SwitchCameraForMobile();
		void ChangeVideoDevice(int deviceIndex);
		void SetVideoQuality(VideoQuality videoQuality);
	}

	public enum VideoMode
	{
		Camera,
		External
	}

	public enum VideoQuality
	{
		Low,
		High
	}
}
