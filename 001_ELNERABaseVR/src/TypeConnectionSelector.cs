/*
 * Turns three toggles into a single TypeConnection selection, showing the create panel only for
 * CREATE and the join panel only for JOIN. OnToggleChanged is raised whenever a toggle turns on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class TypeConnectionSelector : MonoBehaviour
    {
        [SerializeField]
        private Toggle _createToggle;

        [SerializeField]
        private Toggle _joinToggle;

        [SerializeField]
        private Toggle _offlineToogle;

        [SerializeField]
        private RectTransform _createPanel;

        [SerializeField]
        private RectTransform _joinPanel;

        public TypeConnection Selected;

        /// <summary>
        /// Raised only when a toggle turns on, never when one turns off, so switching from one
        /// toggle to another raises it once, for the new selection.
        /// </summary>
        public UnityEvent OnToggleChanged = null;

        private void Awake()
        {
            _createToggle.onValueChanged.AddListener(CreateToogleChanged);
            _joinToggle.onValueChanged.AddListener(JoinToogleChanged);
            _offlineToogle.onValueChanged.AddListener(OfflineToogleChanged);
        }

        /// <summary>
        /// Replays the initial toggle states after every Awake has run, so listeners added in other
        /// Awake methods receive the starting selection. If several toggles start on, offline,
        /// handled last, wins.
        /// </summary>
        private void Start()
        {
            CreateToogleChanged(_createToggle.isOn);
            JoinToogleChanged(_joinToggle.isOn);
            OfflineToogleChanged(_offlineToogle.isOn);
        }

        private void CreateToogleChanged(bool active)
        {
            if (active)
            {
                Selected = TypeConnection.CREATE;
                _createPanel.gameObject.SetActive(true);
                _joinPanel.gameObject.SetActive(false);
                OnToggleChanged?.Invoke();
            }
        }

        private void JoinToogleChanged(bool active)
        {
            if (active)
            {
                Selected = TypeConnection.JOIN;
                _createPanel.gameObject.SetActive(false);
                _joinPanel.gameObject.SetActive(true);
                OnToggleChanged?.Invoke();
            }
        }

        private void OfflineToogleChanged(bool active)
        {
            if (active)
            {
                Selected = TypeConnection.OFFLINE;
                _createPanel.gameObject.SetActive(false);
                _joinPanel.gameObject.SetActive(false);
                OnToggleChanged?.Invoke();
            }
        }
    }
}
