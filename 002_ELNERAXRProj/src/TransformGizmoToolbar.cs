/*
 * Keeps the tool toggles and the pivot-space dropdown in sync with TransformGizmoHandler in both
 * directions. A toggle turning on selects its tool, and the handler's OnChangeTool reflects tool
 * changes back onto the toggles without raising their events. The dropdown index is cast directly
 * to RuntimePivotRotation.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using TMPro;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class TransformGizmoToolbar : MonoBehaviour
    {
        [SerializeField]
        private ToolToggle[] _toggles;
        [SerializeField]
        private TMP_Dropdown _spaceDropdown;

        [Inject]
        private TransformGizmoHandler _gizmo;
        
        void Awake()
        {
            foreach (ToolToggle toggle in _toggles)
            {
                toggle.Toggle.onValueChanged.AddListener(isOn =>
                {
                    // Only turning a toggle on selects a tool; off events are ignored.
                    if (isOn)
                        _gizmo.SetTool(toggle.Tool);
                });
                // Copies the handler's starting tool onto the toggles; the handler's earlier
                // execution order means CurrentTool is already set.
                OnChangeTool(_gizmo.CurrentTool);
            }

            _gizmo.OnChangeTool += OnChangeTool;

            _spaceDropdown.onValueChanged.AddListener(ChangeSpace);
            // Dropdown options must be ordered like the RuntimePivotRotation values, since index
            // and enum value are cast into each other.
            _spaceDropdown.SetValueWithoutNotify((int)_gizmo.PivotOrientation);
        }

        private void ChangeSpace(int index)
        {
            _gizmo.PivotOrientation = (RuntimePivotRotation) index;
        }

        private void OnChangeTool(RuntimeTool tool)
        {
            foreach(ToolToggle toggle in _toggles)
                toggle.Toggle.SetIsOnWithoutNotify(toggle.Tool == tool);
        }
    }
}
