/*
 * Lets the local player act on the player picked in a dropdown, or on all players at once: block
 * audio or video, project a camera, teleport, hand over authority, and switch individual remote
 * tools. The toggles are shared by every target, so the last values set for each player are kept
 * in a per-player PlayerState dictionary and written back into the toggles whenever the selection
 * changes. That dictionary follows PlayerController's spawn and destroy events. Tool rows are
 * built once from Tools and can only be used while a single VRPlayer is selected. While that
 * player is selected, the rows follow its RemoteToolEnabler through a listener that is moved on
 * every selection change. Update tints the voice label whenever the target is speaking.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using ELNERA.BaseUnity;
using System.Linq;

namespace ELNERA.BaseVR
{ // Controls the action performed when interacting with the meeting control panel.
	public class MeetingControlPanel : MonoBehaviour
	{
		[FormerlySerializedAs("Dropdown"), SerializeField]
		private PlayerDropdown _targetPlayerDropdown = default;
		[SerializeField] private Toggle _muteVoiceToggle = default;
		[SerializeField] private TextMeshProUGUI _voiceText = default;
		[SerializeField] private Toggle _muteVideoToggle = default;
		[SerializeField] private Toggle _projectVideoToggle = default;
		[SerializeField] private Toggle _teleportSpacedToggle = default;
		[FormerlySerializedAs("TeleportButton"), SerializeField] 
		private Button _teleportButton = default;
		[SerializeField] private Color _muteColor = Color.white;
		[SerializeField] private Color _speakingColor = new Color(0.35f, 0.82f, 0.82f);
		[SerializeField]
		private CPToolList ToolList = default;
		[SerializeField]
		private string[] Tools = new string[]
		{
			"user_menu",
			"teleporter",
			"laser",
			"snapshot",
			"paint3d",
		};
		[SerializeField] 
		private Button _transferControlButton = default;

		[Inject] private IMeetingController _meetingController = default;

		private RemoteToolEnabler _enabler = default;
		private readonly Dictionary<PlayerController, PlayerState> _playerStates = new Dictionary<PlayerController, PlayerState>();

		/// <summary>
		/// Looks up the stored state for the current dropdown selection. Only the single-player
		/// paths use it.
		/// </summary>
		private PlayerState CurrentPlayerState => _playerStates.GetValue(_targetPlayerDropdown.Selected);
		
		private void Awake()
		{
			_muteVoiceToggle.onValueChanged.AddListener(ToggleAudioBlock);
			_muteVideoToggle.onValueChanged.AddListener(ToggleVideoBlock);
			_projectVideoToggle.onValueChanged.AddListener(ToggleVideoProjection);
			_teleportButton.onClick.AddListener(DoTeleport);
			_transferControlButton.onClick.AddListener(TransferControl);

			_targetPlayerDropdown.OnChangeSelection.AddListener(OnChangeSelection);

			// Rows are created disabled and unchecked. Internal_UpdateToolsInteractivity enables
			// them only when one VR player is selected.
			foreach (var tool in Tools)
			{
				var item = ToolList.AddItem(tool, ToolSelected);
				item.Interactable = false;
			}
		}
		
		private void Start()
		{
			void AddPlayer(PlayerController p)
			{
				_playerStates.Add(p, new PlayerState());
			}
			
			// Runs before any player is added, so at this point the toggles are restored against
			// an empty state dictionary.
			OnChangeSelection();

			foreach (var player in PlayerController.All)
			{
				AddPlayer(player);
			}
			
			// New and destroyed players keep the dictionary in step, so later selections and
			// all-player updates find a matching state.
			PlayerController.OnPlayerInstanced.AddListener(AddPlayer);
			PlayerController.OnPlayerDestroyed.AddListener(p => _playerStates.Remove(p));
		}
		
		private void Update()
		{
			// With no players in the dropdown, the label keeps its last colour.
			if (!_targetPlayerDropdown.HasPlayers) return;

			bool anySpeaking = false;
			if (_targetPlayerDropdown.AllSelected)
			{
				foreach (var player in PlayerController.All)
				{
					// The local owner is skipped, so your own voice never lights the label while
					// all players are selected.
					if (!player.IsOwner && _meetingController.IsSpeaking(player))
					{
						anySpeaking = true;
						break;
					}
				}
			}
			else
			{
				anySpeaking = _meetingController.IsSpeaking(_targetPlayerDropdown.Selected);
			}
			
			_voiceText.color = anySpeaking ? _speakingColor : _muteColor;
		}
		
		private void OnChangeSelection()
		{
			// Clear out selection remote tools
			if (_enabler) _enabler.OnToolChangeStatus.RemoveListener(ChangeStatus);
			// Order matters here. The old enabler listener is removed above first, then the tool
			// rows are rebound to the new target, then the toggle values are restored, then
			// interactivity is set.
			Internal_UpdateToolsInteractivity();
			Internal_UpdateControlsState();
			Internal_UpdateControlsInteractivity();
		}

		private void ChangeStatus(string id, bool status)
		{
			// This is called by the selected player's enabler. The row is updated silently, so the
			// change is not sent back through ToolSelected.
			ToolList.GetItem(id).SetSelected(status);
		}

		private void ToolSelected(string id, bool enable)
		{
			_meetingController.EnableTool(_targetPlayerDropdown.Selected, id, enable);
		}

		private void DoTeleport()
		{
			_meetingController.RemoteTeleport(_targetPlayerDropdown.Selected, _teleportSpacedToggle.isOn);
		}

		private void ToggleAudioBlock(bool isOn)
		{
			// The state is stored before the command is sent. With all players selected, every
			// non-owner state receives the same value.
			Internal_UpdatePlayerState(state => state.IsAudioMuted = isOn);
			_meetingController.BlockUserAudio(_targetPlayerDropdown.Selected, isOn);
		}

		private void ToggleVideoBlock(bool isOn)
		{
			Internal_UpdatePlayerState(state => state.IsVideoMuted = isOn);
			_meetingController.BlockUserVideo(_targetPlayerDropdown.Selected, isOn);
		}

		private void ToggleVideoProjection(bool isOn)
		{
			// Projection targets one player only. The toggle is also made non-interactable for
			// all-players selection in Internal_UpdateControlsInteractivity.
			if (!_targetPlayerDropdown.AllSelected)
			{
				CurrentPlayerState.IsProjecting = isOn;
				_meetingController.ProjectUserCamera(_targetPlayerDropdown.Selected, isOn);
			}
		}
		
		private void TransferControl()
		{
			var controller = _targetPlayerDropdown.Selected;
			_meetingController.TransferAuthority(controller);
		}

		private void Internal_UpdatePlayerState(Action<PlayerState> setState)
		{
			if (!_targetPlayerDropdown.AllSelected)
			{
				setState.Invoke(CurrentPlayerState);
				return;
			}
			
			foreach (var (p, pState) in _playerStates) // Set all players
			{
				// The owner is excluded here, matching the speaking check in Update.
				if(!p.IsOwner) setState.Invoke(pState);
			}
		}
		
		private void Internal_UpdateControlsInteractivity()
		{
			// anySelected holds whether all players are selected, not whether any one is.
			var anySelected = _targetPlayerDropdown.AllSelected;
			// This is false when nothing is selected, so the owner-only restrictions do not apply
			// then.
			var ownerSelected = _targetPlayerDropdown.Selected && _targetPlayerDropdown.Selected.IsOwner;
			_muteVideoToggle.interactable = !ownerSelected;
			_muteVoiceToggle.interactable = !ownerSelected;
			_teleportSpacedToggle.interactable = !ownerSelected;
			_teleportButton.interactable = !ownerSelected;
			_projectVideoToggle.interactable = !anySelected;
			// Authority can only be handed to one specific player who is not the owner.
			_transferControlButton.interactable = !(anySelected || ownerSelected);
		}

		private void Internal_UpdateControlsState()
		{
			// Single player is selected or control is set for each user
			if (_playerStates.TryGetValueNullable(_targetPlayerDropdown.Selected, out var state))
			{
				// The values are set without notify, so restoring them does not resend block or
				// projection commands.
				_muteVoiceToggle.SetIsOnWithoutNotify(state.IsAudioMuted);
				_muteVideoToggle.SetIsOnWithoutNotify(state.IsVideoMuted);
				_projectVideoToggle.SetIsOnWithoutNotify(state.IsProjecting);
				return;
			}
			
			// Is all player selected, set the status as any of the player has the control disabled
			// Change visuals but dont change actual callback variables
			var playersCount = _playerStates.Values.ToArray();
			var videoMuted = playersCount.Any(pState => pState.IsVideoMuted);
			var audioMuted = playersCount.Any(pState => pState.IsAudioMuted);
			var projecting = playersCount.Any(pState => pState.IsProjecting);

			_muteVoiceToggle.SetIsOnWithoutNotify(audioMuted);
			_muteVideoToggle.SetIsOnWithoutNotify(videoMuted);
			_projectVideoToggle.SetIsOnWithoutNotify(projecting);
		}
		
		private void Internal_UpdateToolsInteractivity()
		{
			// Only a VRPlayer carries the RemoteToolEnabler. Any other selection, and the
			// all-players selection, leaves the rows disabled and cleared.
			if (!_targetPlayerDropdown.AllSelected && _targetPlayerDropdown.Selected is VRPlayer player)
			{
				_enabler = player.GetComponent<RemoteToolEnabler>();
				_enabler.OnToolChangeStatus.AddListener(ChangeStatus);
				foreach (var tool in Tools)
				{
					var item = ToolList.GetItem(tool);
					item.Interactable = true;
					// Each row starts from the enabler's current state. Later changes arrive
					// through ChangeStatus.
					item.SetSelected(_enabler.IsEnabled(tool));
				}
				return;
			}
			
			foreach (var tool in Tools)
			{
				var item = ToolList.GetItem(tool);
				item.Interactable = false;
				item.SetSelected(false);
			}
		}

		/// <summary>
		/// Holds the last values this panel set for one player. It is not refreshed from the
		/// meeting controller.
		/// </summary>
		private class PlayerState
		{
			public bool IsAudioMuted;
			public bool IsVideoMuted;
			public bool IsProjecting;
		}
	}
}
