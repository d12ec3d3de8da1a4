/*
 * One row in the room list. It displays a room's description, player count, privacy flag and code,
 * and forwards its join button click through OnClickJoin.
 */
using System;
using ELNERA.BaseUnity;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class RoomItem : ListViewItem<string, RoomInfo>
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _counterText;
        [SerializeField] private Toggle _isPrivateToggle;
        [SerializeField] private TextMeshProUGUI _codeText;
        [SerializeField] private Button _joinButton;
        
        /// <summary>
        /// Assigned by RoomList for each setup, so it always raises the join for the room last
        /// bound to this row.
        /// </summary>
        public Action OnClickJoin;
        
        private void Awake()
        {
            _joinButton.onClick.AddListener(() => OnClickJoin?.Invoke());
        }

        protected override void ItemSetup(RoomInfo data)
        {
            _nameText.text = data.GetRoomDescription();
            // Shows current over maximum players, for example "2/10".
            _counterText.text = $"{data.PlayerCount}/{data.MaxPlayers}";
            _isPrivateToggle.isOn = data.IsPrivate();
            _codeText.text = data.GetRoomCode();
        }
    }
}
