/*
 * One row of the layer list, bound to an XRLayerManager and a layer id. It shows the layer's name
 * and four flag toggles, and it adds or removes the current hierarchy selection to or from that
 * layer through undoable commands. ItemSetup fills _layerInfo, and every handler that reads it
 * depends on that call having happened. OnSelectionChanged supplies the selection that the add and
 * remove buttons act on, and it also decides which of those buttons are enabled. Toggle changes
 * are rebuilt into one flag set and sent to the manager. Move and delete requests go out through
 * the OnMoveLayer and OnDelete delegates, so the owning view carries them out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class DesktopLayerItem : ListViewItem<string, XRLayerManager>
    {
        public TMP_InputField NameField;
        
        [Header("Buttons")]
        public Button AddButton;
        public Button RemoveButton;
        public Button DeleteButton;
        public Button OptionsButton;

        [Header("Toggles")]
        public UndoToggle HideToggle;
        public UndoToggle XrayToggle;
        public UndoToggle CutToggle;
        public UndoToggle IdentityToggle;

        /// <summary>
        /// Set in ItemSetup. For the default layer the name cannot be edited, delete is disabled,
        /// the options button is hidden, and add and remove are never enabled.
        /// </summary>
        private bool _isDefaultLayer;
        private XRLayer _layerInfo;
        /// <summary>
        /// The last list passed to OnSelectionChanged. It is null until the first call, and
        /// AddObject and RemoveObject treat null the same as empty.
        /// </summary>
        private List<XRLayerItem> _selection;
        /// <summary>
        /// Assigned by the owning view and invoked from the options menu with the chosen move. The
        /// row does not reorder itself.
        /// </summary>
        public Action<MoveLayerAction> OnMoveLayer;
        [Inject] private IUndoManager _undo;

        
        private void Awake()
        {
            AddButton.onClick.AddListener(AddObject);
            RemoveButton.onClick.AddListener(RemoveObject);
            DeleteButton.onClick.AddListener(Delete);
            
            // Leaving or submitting the field writes the stored name back. A blank entry, which
            // OnNameChanged ignores, is therefore replaced by the last non-blank name instead of
            // staying visible.
            NameField.onDeselect.AddListener(ResetName);
            NameField.onSubmit.AddListener(ResetName);
            NameField.onValueChanged.AddListener(OnNameChanged);
            
            HideToggle.onValueChanged.AddListener(TogglesChanged);
            XrayToggle.onValueChanged.AddListener(TogglesChanged);
            CutToggle.onValueChanged.AddListener(TogglesChanged);
            IdentityToggle.onValueChanged.AddListener(TogglesChanged);
            
            OptionsButton.onClick.AddListener(ShowOptions);
        }

        /// <summary>
        /// Looks up this row's layer in the manager by the row's Id, then copies its name and flags
        /// into the controls.
        /// </summary>
        protected override void ItemSetup(XRLayerManager data)
        {
            _layerInfo = data.GetLayer(Info.Id);
            
            NameField.text = _layerInfo.Name;
            InitialFlagsSetup(_layerInfo);
            
            _isDefaultLayer = _layerInfo.IsDefaultLayer();
            NameField.textComponent.color = _isDefaultLayer ? Color.gray : Color.white;
            NameField.interactable = !_isDefaultLayer;
            DeleteButton.interactable = !_isDefaultLayer;
            OptionsButton.gameObject.SetActive(!_isDefaultLayer);
        }

        private void InitialFlagsSetup(XRLayer layer)
        {
            HideToggle.Value = layer.HasFlag(XRLayerFlag.Hide);
            XrayToggle.Value = layer.HasFlag(XRLayerFlag.XRay);
            CutToggle.Value = layer.HasFlag(XRLayerFlag.CutPlane);
            IdentityToggle.Value = layer.HasFlag(XRLayerFlag.Identify);
        }

        private void AddObject()
        {
            if (_selection.IsNullOrEmpty())
            {
                DialogBox.ShowDialog("Error", "You must select an object in the hierarchy panel first!");
                return;
            }

            // Adding and removing are inverse commands, so undo removes exactly the objects this
            // command added.
            var items = _layerInfo.Items;
            // Only non-null selected objects that are not yet in the layer are captured, and the
            // list is fixed now. For example, selection {A,B} with A already in the layer gives
            // added = {B}.
            var added = _selection.FindAll(n => n != null && !items.Contains(n));
            _undo.AddCommand(
                () => AddItems(added),
                () => RemoveItems(added),
                true
            );
        }

        /// <summary>
        /// Runs or reverts a batch, then refreshes the buttons, because the selection's membership
        /// in the layer has just changed.
        /// </summary>
        private void AddItems(List<XRLayerItem> nodes)
        {
            foreach (var node in nodes)
            {
                AddObject(node);
            }

            UpdateAddRemoveButtons();
        }

        private void RemoveItems(List<XRLayerItem> nodes)
        {
            foreach (var node in nodes)
            {
                RemoveObject(node);
            }

            UpdateAddRemoveButtons();
        }

        /// <summary>
        /// Null entries are skipped. The change itself goes to the manager, addressed by layer id.
        /// </summary>
        private void AddObject(XRLayerItem node)
        {
            if(node == null) return;
            
            Data.AddItemToLayer(node, _layerInfo.Id);
        }

        private void RemoveObject()
        {
            if (_selection.IsNullOrEmpty())
            {
                DialogBox.ShowDialog("Error", "You must select an object in the hierarchy panel first!");
                return;
            }

            var items = _layerInfo.Items;
            // Mirror of AddObject: only selected objects already in the layer are captured, so
            // undo re-adds exactly those and nothing else.
            var removed = _selection.FindAll(n => n != null && items.Contains(n));
            _undo.AddCommand(
                () => RemoveItems(removed),
                () => AddItems(removed),
                true
            );
        }

        private void RemoveObject(XRLayerItem node)
        {
            if(node == null) return;
            
            Data.RemoveItemFromLayer(node, _layerInfo.Id);
        }

        /// <summary>
        /// ORs the flag in only when its toggle is on. This is enough because the caller starts
        /// from None, so an off toggle simply leaves its bit clear.
        /// </summary>
        private void AddFlag(ref XRLayerFlag flags, XRLayerFlag flag, UndoToggle toggle)
        {
            if (toggle.Value) flags |= flag;
        }

        /// <summary>
        /// Ignores which toggle fired and rebuilds the whole set from all four toggles. For
        /// example, Hide and CutPlane on gives Hide | CutPlane, which replaces the layer's flags in
        /// one SetFlags call.
        /// </summary>
        private void TogglesChanged(bool toggle)
        {
            var flags = XRLayerFlag.None;
            
            AddFlag(ref flags, XRLayerFlag.Hide, HideToggle);
            AddFlag(ref flags, XRLayerFlag.XRay, XrayToggle);
            AddFlag(ref flags, XRLayerFlag.CutPlane, CutToggle);
            AddFlag(ref flags, XRLayerFlag.Identify, IdentityToggle);

            Data.SetFlags(_layerInfo.Id, flags);
        }

        private void ResetName(string s)
        {
            NameField.text = _layerInfo.Name;
        }

        /// <summary>
        /// Writes each non-blank edit straight into the layer object. Whitespace-only text is not
        /// stored, so the stored name never becomes blank.
        /// </summary>
        private void OnNameChanged(string s)
        {
            if (!string.IsNullOrWhiteSpace(s))
            {
                _layerInfo.Name = s;
            }
        }

        /// <summary>
        /// Adds the four move entries to the shared context menu, each paired with its position
        /// check, and opens the menu at the options button.
        /// </summary>
        private void ShowOptions()
        {
            var menu = ContextMenuPanel.Instance;
            AddOption(menu, MoveLayerAction.MoveUp, CanMoveUp);            
            AddOption(menu, MoveLayerAction.MoveDown, CanMoveDown);            
            AddOption(menu, MoveLayerAction.GoToTop, CanMoveUp);            
            AddOption(menu, MoveLayerAction.GoToBottom, CanMoveDown);

            menu.Show(OptionsButton.transform.position, false);
        }

        /// <summary>
        /// A row's sibling index is its layer's index (SetIndex), and the default layer's row at
        /// index 0 stays first, so row 1 cannot move up and the last row cannot move down.
        /// </summary>
        private bool CanMoveUp() => transform.GetSiblingIndex() > 1;
        
        /// <summary>
        /// The last sibling cannot move down. With 5 rows, index 4 gives 4 &lt; 4, which is false.
        /// </summary>
        private bool CanMoveDown() => transform.GetSiblingIndex() < transform.parent.childCount - 1;

        /// <summary>
        /// The menu label is the enum member's name. Choosing the entry forwards that same action
        /// to OnMoveLayer.
        /// </summary>
        private void AddOption(ContextMenuPanel menu, MoveLayerAction action, Func<bool> validate)
        {
            menu.AddNewItem(action.ToString(), null, () =>
            {
                OnMoveLayer?.Invoke(action);
            }, validate);
        }
        
        /// <summary>
        /// Rechecks the default layer even though ItemSetup disables its delete button. The removal
        /// itself is left to whoever assigned OnDelete.
        /// </summary>
        private void Delete()
        {
            if(_isDefaultLayer) return;
            
            OnDelete?.Invoke();
        }
        
        public Action OnDelete;

        public void OnSelectionChanged(List<XRLayerItem> selection)
        {
            _selection = selection;
            UpdateAddRemoveButtons();
        }

        /// <summary>
        /// Enables Add when at least one selected object is outside the layer, and Remove when at
        /// least one is inside. For example, {A,B} with only A in the layer enables both. The loop
        /// stops as soon as both are true.
        /// </summary>
        private void UpdateAddRemoveButtons()
        {
            var canAdd = false;
            var canRemove = false;

            if (!_isDefaultLayer && _selection != null && _selection.Count > 0)
            {
                var items = _layerInfo.Items;

                foreach (var item in _selection)
                {
                    if (items.Contains(item)) canRemove = true;
                    else canAdd = true;
                    
                    if(canAdd && canRemove) break;
                }
            }
            
            AddButton.interactable = canAdd;
            RemoveButton.interactable = canRemove;
        }
    }
}
