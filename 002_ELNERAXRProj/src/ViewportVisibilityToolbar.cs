/*
 * Provides hide, show-all, isolate and toggle-visibility commands for scene layer items, plus a
 * safe-frame switch for the popup viewport. _hiddenObjects is the working set. Each command runs
 * inside Modify, which snapshots the list before and after and gives the undo manager two actions,
 * each applying one snapshot. Item flags are written only in ApplyVisibility, which sets Hide on
 * listed items, lets the layer manager restore the rest, and then makes the list match the
 * snapshot. The buttons start disabled; a selection enables hide and isolate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProj.Events;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class ViewportVisibilityToolbar : MonoBehaviour
    {
        [SerializeField] private Button _isolateButton;
        [SerializeField] private Button _showAllButton;

        [SerializeField] private Button _hideButton;
        [SerializeField] private Toggle _safeFrameToggle;
        [SerializeField] private GameObject _safeFrame;
        [SerializeField] private RectTransform _popupViewport;
        [SerializeField] private RectTransform _popupViewportParentWithSafeFrame;

        private readonly List<XRLayerItem> _hiddenObjects = new List<XRLayerItem>();

        private EditorProjectManager _projManager;
        private ISelectionManager _selection;
        private IEventSystem _eventSystem;
        private IHotkeyManager _hotkey;
        private IUndoManager _undo;
        private Transform _popupViewportParent;

        [Inject]
        public void Constructor(EditorProjectManager projectManager, ISelectionManager selection, IEventSystem eventSystem,
            IHotkeyManager hotkeys, IUndoManager undo)
        {
            _projManager = projectManager;
            _selection = selection;
            _eventSystem = eventSystem;
            _hotkey = hotkeys;
            _undo = undo;
        }

        private void Start()
        {
            _selection.OnSelectionChanged += SelectionChanged;

            _eventSystem.AddListener<ProjectUnloadedEvent>(ProjectUnloaded);

            _hotkey.RegisterCommand("Isolate", ViewportView.VIEW_ID, true, ToggleIsolate, KeyCode.I);
            _hotkey.RegisterCommand("ToggleVisibility", ViewportView.VIEW_ID, true, ToggleVisibility, KeyCode.H);

            _isolateButton.interactable = _hideButton.interactable = _showAllButton.interactable = false;
            _isolateButton.onClick.AddListener(Isolate);
            _showAllButton.onClick.AddListener(ShowAll);
            _hideButton.onClick.AddListener(AddHide);

            _safeFrameToggle.onValueChanged.AddListener(EnableSafeFrame);
            _safeFrameToggle.SetIsOnWithoutNotify(false);

            _popupViewportParent = _popupViewport.parent;
            // Called directly because SetIsOnWithoutNotify doesn't fire the listener. This puts
            // the frame and popup viewport in their off state at startup, after
            // _popupViewportParent has been captured above.
            EnableSafeFrame(false);
        }

        private void EnableSafeFrame(bool enable)
        {
            _safeFrame.gameObject.SetActive(enable);
            _popupViewport.SetParentAndFit(enable ? _popupViewportParentWithSafeFrame : _popupViewportParent);
        }

        #region Commands

        private void AddHide()
        {
            Modify(() =>
            {
                foreach (Transform selection in _selection)
                {
                    // GetComponentsInChildren includes the selected object itself. Without the
                    // true argument it skips inactive children, unlike ShowAll and Isolate.
                    foreach (XRLayerItem item in selection.GetComponentsInChildren<XRLayerItem>())
                    {
                        HideItem(item);
                    }
                }
            });
        }

        private void ShowAll()
        {
            Modify(() =>
            {
                foreach (var item in _projManager.ActiveScene
                    .GetComponentsInChildren<XRLayerItem>(true).ToList())
                {
                    ShowItem(item);
                }
            });
        }

        private void ToggleIsolate()
        {
            if (_hiddenObjects.Count > 0)
            {
                ShowAll();
                return;
            }

            Isolate();
        }

        private void Isolate()
        {
            Modify(() =>
            {
                foreach (var item in _projManager.ActiveScene
                    .GetComponentsInChildren<XRLayerItem>(true).ToList())
                {
                    // IsChildOf is also true when the transforms are identical. Selected objects
                    // and everything under them stay visible, and all other items are hidden.
                    if (!_selection.Any(s => item.transform.IsChildOf(s)))
                    {
                        HideItem(item);
                    }
                    else
                    {
                        ShowItem(item);
                    }
                }
            });
        }

        private void StopIsolate()
        {
            _hiddenObjects.Clear();
        }

        private void ShowItem(XRLayerItem item)
        {
            _hiddenObjects.Remove(item);
        }

        private void HideItem(XRLayerItem item)
        {
            // The Contains check keeps duplicates out, so a single Remove in ShowItem is enough to
            // unhide an item.
            if (!_hiddenObjects.Contains(item))
            {
                _hiddenObjects.Add(item);
            }
        }

        #endregion

        #region Listeners

        private void SelectionChanged(IReadOnlyList<Transform> selection)
        {
            // Show-all is not changed here. ApplyVisibility enables it whenever the hidden set is
            // non-empty.
            _hideButton.interactable = _isolateButton.interactable = selection.Count > 0;
        }

        private void ProjectUnloaded(ProjectUnloadedEvent @event)
        {
            // The set is cleared directly rather than through Modify, so no undo entry is added.
            _hiddenObjects.Clear();
        }

        private void ToggleVisibility()
        {
            Modify(() =>
            {
                foreach (Transform s in _selection)
                {
                    // Only a layer item on the selected transform itself is toggled, not its
                    // children as in AddHide.
                    if (s.TryGetComponent(out XRLayerItem item))
                    {
                        if (_hiddenObjects.Contains(item))
                        {
                            _hiddenObjects.Remove(item);
                        }
                        else
                        {
                            _hiddenObjects.Add(item);
                        }
                    }
                }
            });
        }

        #endregion

        private void ApplyVisibility(List<XRLayerItem> hiddenItems)
        {
            foreach (var item in _projManager.ActiveScene
                .GetComponentsInChildren<XRLayerItem>(true).ToList())
            {
                if (hiddenItems.Contains(item))
                {
                    item.Flags |= XRLayerFlag.Hide;
                }
                else
                {
                    // Items not in the snapshot are not simply unhidden. The layer manager
                    // re-applies their layer's flags.
                    item.LayerManager.ApplyLayerFlags(item);
                }
            }

            // hiddenItems is always a ToList copy made in Modify, so clearing _hiddenObjects first
            // doesn't empty the list being copied in.
            _hiddenObjects.Clear();
            _hiddenObjects.AddRange(hiddenItems);

            _showAllButton.interactable = _hiddenObjects.Count > 0;
        }

        private void Modify(Action modify)
        {
            // Both snapshots are copies, so later edits to _hiddenObjects can't change what undo
            // or redo restores. Example: with {A} hidden, hiding B gives previous {A} and new {A,
            // B}, and undo applies {A}.
            var previousHidden = _hiddenObjects.ToList();
            modify();
            var newHidden = _hiddenObjects.ToList();

            void ApplyNew() => ApplyVisibility(newHidden);
            void ApplyPrevious() => ApplyVisibility(previousHidden);

            _undo.AddCommand(ApplyNew, ApplyPrevious, true, "Visibility");
        }
    }
}
