/*
 * Groups three AxisLimitPanels over one ConstrainData and forwards their min and max clicks to its
 * own callbacks. For rotation data, setting one axis to Free locks the other two, disables their
 * panels and records an undo step that restores the earlier modes. SetConstrainData can be called
 * again: each call detaches the handlers of the previous call before attaching new ones.
 */
using ELNERA.XRProjBase;
using System;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRProj
{
    public class ConstrainPanel : MonoBehaviour
    {
        public AxisLimitPanel XPanel;
        public AxisLimitPanel YPanel;
        public AxisLimitPanel ZPanel;

        public Action<AxisLimitPanel> OnMinClicked;
        public Action<AxisLimitPanel> OnMaxClicked;

        private ConstrainData _data;
        private AxisLimitPanel[] _axes;
        private UnityAction<ConstrainMode>[] _modeListeners;

        [Inject] private IUndoManager _undo;

        private void Awake()
        {
            // The order X, Y, Z gives indices 0, 1 and 2, which this class matches against
            // `_data[i]`.
            _axes = new[]
            {
                XPanel, YPanel, ZPanel
            };
            // Each slot holds the rotation-mode lambda for one axis, so the next SetConstrainData
            // call can remove that exact delegate.
            _modeListeners = new UnityAction<ConstrainMode>[_axes.Length];
        }

        private void ForwardMinClicked(AxisLimitPanel axisPanel) => OnMinClicked(axisPanel);

        private void ForwardMaxClicked(AxisLimitPanel axisPanel) => OnMaxClicked(axisPanel);

        public void SetConstrainData(ConstrainData data, ConstrainType type)
        {
            _data = data;

            // Set when any axis is Free in rotation data; for other constraint types it stays
            // false.
            var rotationFree = false;
            for (var i = 0; i < _axes.Length; i++)
            {
                var axis = _axes[i];
                axis.SetConstrainData(data, type);

                // Handlers are re-attached on every call and invoke OnMinClicked/OnMaxClicked
                // without a null check, so both must be set before a click arrives.
                axis.OnMinClicked -= ForwardMinClicked;
                axis.OnMinClicked += ForwardMinClicked;
                axis.OnMaxClicked -= ForwardMaxClicked;
                axis.OnMaxClicked += ForwardMaxClicked;

                // Removes the previous call's lambda, so a later non-rotation call leaves no mode
                // listener attached.
                if (_modeListeners[i] != null)
                {
                    axis.OnChangeConstrainMode.RemoveListener(_modeListeners[i]);
                    _modeListeners[i] = null;
                }

                if (type == ConstrainType.ROTATION)
                {
                    if (_data[i].Mode == ConstrainMode.Free)
                    {
                        rotationFree = true;
                    }

                    // Copies the loop variable so that each lambda keeps its own axis index.
                    var index = i;
                    _modeListeners[i] = mode => RotationConstrainModeChanged(index, mode);
                    axis.OnChangeConstrainMode.AddListener(_modeListeners[i]);
                }
            }

            for (var i = 0; i < _axes.Length; i++)
            {
                // If no rotation axis is Free, all panels are interactable; for rotation modes
                // [Free, Locked, Locked], only X stays interactable.
                _axes[i].Interactable = _data[i].Mode == ConstrainMode.Free || !rotationFree;
            }
        }

        private void RotationConstrainModeChanged(Int32 index, ConstrainMode mode)
        {
            if (mode == ConstrainMode.Free)
            {
                // Takes a snapshot of the modes before the other axes are overwritten; the undo
                // action restores from this snapshot.
                var modes = new[]
                {
                    _data[0].Mode, _data[1].Mode, _data[2].Mode
                };
                for (var i = 0; i < _axes.Length; i++)
                {
                    // AxisLimitPanel has already written Free for this axis before it raised the
                    // event, so this axis is skipped.
                    if (i == index) continue;

                    _data[i].Mode = ConstrainMode.Locked;
                    _axes[i].Interactable = false;
                }

                // Only an undo action is passed. It restores the other two modes, re-enables their
                // panels and refreshes the display.
                _undo.AppendCommand(null, () =>
                {
                    for (var i = 0; i < _axes.Length; i++)
                    {
                        if (i == index) continue;

                        _data[i].Mode = modes[i];
                        _axes[i].Interactable = true;
                    }

                    UpdateDisplay();
                }, false);

                // Refreshes the panels so that the locked axes show their new mode in the
                // dropdowns.
                UpdateDisplay();
                return;
            }

            // Any mode other than Free makes all three panels interactable again.
            for (var i = 0; i < _axes.Length; i++)
            {
                _axes[i].Interactable = true;
            }
        }

        public void UpdateDisplay()
        {
            // Each panel reloads its dropdown and limits from the shared data.
            XPanel.SetupToData();
            YPanel.SetupToData();
            ZPanel.SetupToData();
        }
    }
}
