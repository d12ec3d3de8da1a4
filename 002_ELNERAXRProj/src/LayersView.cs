/*
 * Editor panel that lists the loaded scene's layers as DesktopLayerItem rows and turns panel
 * actions into XRLayerManager calls. ProjectLoaded takes the manager from the root scene and
 * builds one row per existing layer, and ProjectUnloaded clears the rows. Creating and deleting a
 * layer are recorded as undo commands that recreate or delete it by its captured id, so the same
 * id comes back. Undoing a delete also puts the layer's items back. Selection changes are
 * flattened to the XRLayerItems under the selected transforms and passed to the list.
 */
using DG.Tweening;
using ELNERA.Localization;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using ELNERA.XRProjBase;
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(InteractableUIGroup))]
    [DefaultExecutionOrder(-1)]
    public class LayersView : SceneEditorView
    {
        public override string Id { get; } = "Layers";
        /// <summary>
        /// With no initializer this property always returns false.
        /// </summary>
        public override bool ShowOnLoadScene { get; }
        
        [FormerlySerializedAs("LayerName")]
        public TMP_InputField NewLayerName;
        public Button AddNewLayerButton;

        public DesktopLayerList LayerList;
        public ScrollRect ScrollView;
        
        private XRLayerManager _manager;
        private IUndoManager _undoManager;
        private ISelectionManager _selectionManager;

        [Inject]
        public void Constructor(IUndoManager undoManager, ISelectionManager selectionManager)
        {
            _undoManager = undoManager;
            _selectionManager = selectionManager;
        }
        
        private void Start()
        {
            // The button is enabled only while the field is non-empty. Whitespace passes this
            // check, but AddNewLayer rejects it with a dialog.
            AddNewLayerButton.interactable = false;
            
            AddNewLayerButton.onClick.AddListener(() =>
            {
                AddNewLayer(NewLayerName.text);
                NewLayerName.text = string.Empty;
            });

            NewLayerName.onValueChanged.AddListener((value) =>
            {
                AddNewLayerButton.interactable = value.Length > 0;
            });
            
            NewLayerName.onSubmit.AddListener((value) =>
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    AddNewLayer(value);
                }
                // Refocusing and clearing after a submit lets the next name be typed straight
                // away.
                NewLayerName.Focus();
                NewLayerName.text = string.Empty;
            });
            
        }

        public override void ProjectLoaded(XRScene rootScene)
        {
            base.ProjectLoaded(rootScene);

            _manager = rootScene.LayerManager;

            foreach (var layer in _manager.Layers)
            {
                AddNewLayer(layer);
            }
        }

        public override void ProjectUnloaded(XRScene rootScene)
        {
            base.ProjectUnloaded(rootScene);
            
            LayerList.Clear();
        }
        
        public override void SelectionChanged(IReadOnlyList<Transform> selection)
        {
            base.SelectionChanged(selection);
            
            // Passing true includes inactive children. Distinct removes items reached twice, for
            // example when both a parent and its child are selected.
            var output = selection
                .SelectMany(t => t.GetComponentsInChildren<XRLayerItem>(true))
                .Distinct()
                .ToList();
            
            LayerList.SelectionChanged(output);
        }

        private void AddNewLayer(string layerName)
        {
            // Throws when no project is loaded, since there is then no manager to create the layer
            // in.
            if (_manager == null) throw new Exception("No assembly is loaded!");

            if (string.IsNullOrWhiteSpace(layerName))
            {
                DialogBox.ShowDialog("{Text.Error}", "{Text.Warning.FieldRequired}");
                return;
            }
            
            var name = layerName;
            var layer = _manager.CreateLayer(name);
            
            AddNewLayer(layer);
            
            var layerId = layer.Id;
            
            // The layer already exists when the command is registered. Redo recreates it with the
            // captured id, so rows and later commands still refer to the same layer.
            _undoManager.AddCommand(
                () => ReAddLayer(layerId, name),
                () => DeleteLayer(layerId),
                false
            );
        }

        /// <summary>
        /// Builds the row and wires its callbacks. The final SelectionChanged pushes the current
        /// selection so the new row's add and remove buttons start in the right state.
        /// </summary>
        private void AddNewLayer(XRLayer layer)
        {
            var item = LayerList.AddItem(layer.Id, _manager);

            var id = item.Info.Id;
            
            item.OnDelete = () =>
            {
                DeleteLayerItem(id);
            };
            
            item.OnMoveLayer = (action) =>
            {
                // The manager decides the new position, and the row is moved to the index it
                // returns. For scrolling, a normalized position of 0 shows the bottom of the list
                // and 1 shows the top.
                var curIndex = _manager.MoveLayer(layer, action);
                item.SetIndex(curIndex);
                
                if(action == MoveLayerAction.GoToBottom) ScrollView.verticalNormalizedPosition = 0;
                else if(action == MoveLayerAction.GoToTop) ScrollView.verticalNormalizedPosition = 1;
            };
            
            SelectionChanged(_selectionManager.Selected);
        }
        
        private void ReAddLayer(string id, string layerName)
        {
            var layer = _manager.CreateLayer(id, layerName);
            AddNewLayer(layer);
        }

        private void DeleteLayerItem(string id)
        {
            // Name, id and items are read before deleting so that undo can rebuild the layer.
            var layer = _manager.GetLayer(id);
            
            var layerName = layer.Name;
            var layerId = layer.Id;
            var nodes = layer.Items;
            
            _undoManager.AddCommand(
                () => DeleteLayer(id),
                () => RecreateLayerWithItems(layerId, layerName, nodes),
                true
            );
        }
        
        /// <summary>
        /// Recreates the layer and its row under the old id, then puts each item back into it
        /// through the manager.
        /// </summary>
        private void RecreateLayerWithItems(string id, string layerName, IEnumerable<XRLayerItem> items)
        {
            ReAddLayer(id, layerName);
            
            foreach (var node in items)
            {
                _manager.AddItemToLayer(node, id);
            }
        }

        /// <summary>
        /// Removes the layer from the manager, then drops the row with the same id.
        /// </summary>
        private void DeleteLayer(string id)
        {
            _manager.DeleteLayer(id);
            
            LayerList.RemoveItem(id);
        }
    }
}
