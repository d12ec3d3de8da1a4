/*
 * Shows a join-by-code panel for private rooms, using a room list that the owner supplies through
 * UpdateRoomCache. Each change to the code input looks the code up in that cache and refreshes the
 * name, privacy toggle, player count and join button. Clicking join raises OnClickJoin with the
 * cached room, and the panel does not join the room itself.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class PrivateRoomPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private Button _pasteCodeButton;
        [SerializeField] private Toggle _isPrivateToggle;
        [SerializeField] private TextMeshProUGUI _playerCountText;
        [SerializeField] private TMP_InputField _codeInput;
        [SerializeField] private Button _joinButton;

        /// <summary>
        /// Keyed by room code; null until UpdateRoomCache is first called, and lookups then simply
        /// find nothing.
        /// </summary>
        private Dictionary<string, RoomInfo> _roomCache;

        public event Action<RoomInfo> OnClickJoin;

        private string RoomCode
        {
            get => _codeInput.text;
            set => _codeInput.text = value;
        }

        private void Awake()
        {
            _pasteCodeButton.onClick.AddListener(PasteCodeClick);
            _codeInput.onValueChanged.AddListener((_) => UpdateRoomInfo());
            // Runs before any cache is set, so the panel starts in the "room not found" state with
            // join disabled.
            UpdateRoomInfo();
            // The indexer lookup relies on the join button being interactable only when SetRoom
            // found an open room for the current code.
            _joinButton.onClick.AddListener(() => OnClickJoin?.Invoke(_roomCache[RoomCode]));
        }

        private void OnEnable()
        {
            // Each time the panel is shown, it starts with an empty code.
            RoomCode = string.Empty;
        }

        private void PasteCodeClick()
        {
            RoomCode = ClipboardUtils.Paste();
        }

        /// <summary>
        /// The dictionary is stored, not copied, and the current code is re-checked against it at
        /// once.
        /// </summary>
        public void UpdateRoomCache(Dictionary<string, RoomInfo> roomCache)
        {
            _roomCache = roomCache;
            UpdateRoomInfo();
        }

        private void UpdateRoomInfo()
        {
            RoomInfo newRoom = null;
            _roomCache?.TryGetValue(RoomCode, out newRoom);
            SetRoom(newRoom);
        }

        private void SetRoom(RoomInfo room)
        {
            // A closed room is shown as not found, the same as a missing one.
            var isValid = room != null && room.IsOpen;
            _nameText.text = isValid ? room.GetRoomDescription() : "{Text.RoomNotFound}".GetLocalizedText();
            _joinButton.interactable = isValid;
            if (isValid)
            {
                // When there is no valid room, the toggle keeps its previous value.
                _isPrivateToggle.isOn = room.IsPrivate();
            }
            // For example, 3 players in an 8-player room shows "3/8".
            _playerCountText.text = isValid ? $"{room.PlayerCount}/{room.MaxPlayers}" : "-";
        }
    }
}
