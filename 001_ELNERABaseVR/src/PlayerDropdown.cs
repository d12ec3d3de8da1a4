using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// A dropdown of the players in the room (the local one among them, which the meeting control
    /// panel leaves out of what it blocks), with "all of them" as its first option. It
    /// refreshes as players come and go, keeping the selected player when it can.
    /// </summary>
    [RequireComponent(typeof(TMP_Dropdown))]
    public class PlayerDropdown : MonoBehaviour
    {
        [SerializeField] private string _allPlayersLabel = "All";

        private readonly List<PlayerController> _players = new List<PlayerController>();
        private TMP_Dropdown _dropdown;

        public UnityEvent OnChangeSelection { get; } = new UnityEvent();

        public bool HasPlayers => _players.Count > 0;
        public bool AllSelected => Dropdown.value == 0;

        /// <summary>The selected player; null when all are selected.</summary>
        public PlayerController Selected => AllSelected || Dropdown.value > _players.Count ? null : _players[Dropdown.value - 1];

        private TMP_Dropdown Dropdown => _dropdown != null ? _dropdown : _dropdown = GetComponent<TMP_Dropdown>();

        private void Awake()
        {
            Dropdown.onValueChanged.AddListener(_ => OnChangeSelection.Invoke());
            PlayerController.OnPlayerInstanced.AddListener(OnPlayersChanged);
            PlayerController.OnPlayerDestroyed.AddListener(OnPlayersChanged);
            Refresh();
        }

        private void OnDestroy()
        {
            PlayerController.OnPlayerInstanced.RemoveListener(OnPlayersChanged);
            PlayerController.OnPlayerDestroyed.RemoveListener(OnPlayersChanged);
        }

        private void OnPlayersChanged(PlayerController player) => Refresh();

        private void Refresh()
        {
            var selected = Selected;
            _players.Clear();
            // A player being destroyed is still in the list when the event is raised.
            _players.AddRange(PlayerController.All.Where(p => p != null));
            Dropdown.ClearOptions();
            Dropdown.AddOptions(new[] { _allPlayersLabel }.Concat(_players.Select(p => p.UserName)).ToList());
            var index = selected == null ? 0 : _players.IndexOf(selected) + 1;
            if (index != Dropdown.value) Dropdown.value = index;
            else OnChangeSelection.Invoke();
        }
    }
}
