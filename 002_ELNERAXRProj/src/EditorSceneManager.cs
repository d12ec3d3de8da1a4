/*
 * Coordinates editor changes to the active scene: adding library models, raw assets and
 * sub-projects, deleting objects, and saving. Each add or delete is wrapped in an ActionCommand on
 * the undo manager. Its redo and undo actions fire ObjectAdded and ObjectRemoved events, so
 * listeners track the hierarchy in both directions. Save repairs timelines and resets animated
 * objects to their base values before writing the scene asset. It then restores the players'
 * playheads and writes the project. VerifySaveAndExecute puts a save prompt in front of any action
 * while the scene is dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRProj.Events;
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    public class EditorSceneManager : MonoBehaviour
    {
        [Inject] private EditorProjectManager _projManager;
        [Inject] private IEventSystem _events;
        [Inject] private IUndoManager _undo;
        [Inject] private ISelectionManager _selectionManager;
        [Inject] private IObjectProcessorService _processor;
        [Inject] private IAnimationPlayer _animPlayer;
        [Inject] private IProceduresPlayer _proceduresPlayer;
        [Inject] private AnimationAnalyzer _animationAnalyzer;

        /// <summary>
        /// This class only reads this flag, in VerifySaveAndExecute; it never sets it.
        /// </summary>
        public bool IsSceneDirty { get; set; }

        public XRScene ActiveScene => _projManager.ActiveScene;
        public IXRProject ActiveProject => _projManager.ActiveProject;
        public string ProjectName => _projManager.ProjectName;

        public async UniTask Save()
        {
            FixAllAnimations();
            FixAllProcedures();
            
            // Playhead positions are captured before ResetAllProperties moves the animated
            // objects, so the preview can be put back after saving; a negative time is skipped on
            // restore.
            var animTime = _animPlayer.Time;

            var procPlayer = _proceduresPlayer.AnimationPlayer;
            var procStep = _proceduresPlayer.CurrentStep;
            var procAnimTime = procPlayer.Time;
            
            // Inactive children are included, so the serialized scene holds base property values
            // rather than the frame currently previewed.
            ActiveScene.GetComponentsInChildren<AnimatedObject>(true).ForEach(obj => obj.ResetAllProperties());
            
            SaveScene();

            if (animTime >= 0) _animPlayer.Seek(animTime);

            // A null step means no procedure step was open. Otherwise the step is re-entered and
            // paused, so it does not start playing, and then moved to its earlier time within the
            // step.
            if (procStep != null)
            {
                _proceduresPlayer.SeekTo(procStep);
                procPlayer.Pause();
                
                if(procAnimTime >= 0) procPlayer.Seek(procAnimTime);
            }

            // SaveScene has already put the new scene content into the in-memory asset, so the
            // project write includes it.
            await _projManager.SaveProject();
        }

        private void FixAllProcedures()
        {
            // Every procedure is repaired, while FixAllAnimations only touches animations marked
            // Exposed.
            ActiveScene.GetObjects<XRProcedure>(false).ForEach(_animationAnalyzer.FixAllErrors);
        }

        private void FixAllAnimations()
        {
            ActiveScene.GetObjects<XRAnimation>(false)
                .Where(a => a.Exposed)
                .ForEach(_animationAnalyzer.FixAllErrors);
        }

        public void Unload()
        {
            // Each player is closed only when it holds a clip, before the project is unloaded.
            if (_animPlayer.Clip != null) _animPlayer.Close();
            if (_proceduresPlayer.Clip != null) _proceduresPlayer.Close();

            _projManager.UnloadProject();
        }

        public void UpdatePreviewImage(Texture2D preview)
        {
            ActiveScene.PreviewImage = preview;
            // The PNG bytes replace the content of the scene's preview asset in the project.
            _projManager.UpdateAsset(ActiveScene.PreviewAsset, preview.EncodeToPNG());
        }
        
        public async UniTask<XRModel> AddModel(LibraryModelData data)
        {
            // Raises the begin event before the await so listeners know a long load is running;
            // the matching end event is raised once loading and adding finish or fail.
            BeginAsyncAction();
            try
            {
                var asset = await GetModelAsset(data);

                // The group scope opens only after the load finishes, so the animation folder and
                // the model fall into one undo step.
                using var edition = _undo.BeginGroupScope();

                var xrModel = asset.CreateInstance<XRModel>();

                // For a model with an ExternalAnimator, its animations go into a folder named
                // "[name.ext]" under the scene's animation node. The folder is added without
                // selecting it, so the model itself ends up selected.
                if (xrModel.TryGetComponent<ExternalAnimator>(out var externalAnimator))
                {
                    var animFolder = XRNode.New<XRFolder>("[" + data.NameWithExtension + "]");

                    var animParent = ActiveScene.GetNodeParent(typeof(XRAnimation));
                    animFolder.transform.parent = animParent;

                    externalAnimator.CreateExternalAnimations()
                        .ForEach(anim => anim.transform.parent = animFolder.transform);

                    Internal_AddObject(animFolder, select: false);
                }

                xrModel.name = data.NameWithExtension;
                AddObject(xrModel);

                // The success path and the catch path each raise the end event once, and the
                // rethrow keeps the original exception.
                EndAsyncAction();

                return xrModel;
            }
            catch
            {
                EndAsyncAction();
                throw;
            }
        }

        private void BeginAsyncAction()
        {
            _events.Invoke<EditorBeginAsyncEvent>();
        }

        private void EndAsyncAction()
        {
            _events.Invoke<EditorEndAsyncEvent>();
        }

        private async UniTask<XRModelAsset> GetModelAsset(LibraryModelData data)
        {
            // An asset already in the project under the library id is reused; otherwise the model
            // is read and added. The cast assumes that the id maps to an XRModelAsset.
            if (!_projManager.TryGetAsset(data.Id, out var asset))
            {
                var reader = data.GetModelReader(out var meta);
                asset = await _projManager.AddAsset(reader, meta);
            }

            return (XRModelAsset)asset;
        }

        public XRNode AddAsset(byte[] content, IXRAsset asset)
        {
            // The TryAddAsset result is ignored, so a new instance is still created from the asset
            // either way.
            _projManager.TryAddAsset(content, asset);

            return Internal_AddObjectFromAsset(asset);
        }
        
        private XRNode Internal_AddObjectFromAsset(IXRAsset asset)
        {
            var instance = asset.ToObject();
            AddObject(instance);

            return instance;
        }
        
        public async UniTask<XRScene> AddProjectAsync(PhysicalXRFileProject proj)
        {
            var scene = await _projManager.AddProject(proj);

            AddObject(scene);
            scene.AddComponent<AxisTransform>();

            return scene;
        }
        
        private void SaveScene()
        {
            // Save yields the serialized content and its dependency ids, which are written to the
            // scene's own asset entry.
            var template = ActiveScene.Save();
            _projManager.UpdateAsset(ActiveScene.GetAssetId(), template.Content, template.Dependencies);
        }

        /// <summary>
        /// Registers the specified <see cref="XRNode"/> in the scene.
        /// </summary>
        /// <param name="node"><see cref="XRNode"/> to add to the scene.</param>
        public void AddObject(XRNode node)
        {
            Internal_AddObject(node);
        }
        
        public void AddObject(XRNode node, bool process)
        {
            Internal_AddObject(node, process);
        }
        
        /// <summary>
        /// The order is scene registration, optional processing of the transform, layer
        /// registration, then the added event. Passing select false leaves the current selection as
        /// it was.
        /// </summary>
        private void Internal_AddObject(XRNode node, bool process = true, bool select = true)
        {
            var target = node.transform;
            
            ActiveScene.AddObject(node);
            if(process)
                _processor.Process(target);
            ActiveScene.RegisterLayerItems(node);

            ObjectAddedCallback(target);
            
            // DeleteObjectInfo captures the target and its parent while the node is attached. The
            // command's first action re-adds the node (redo) and its second removes it (undo),
            // undoing the steps above in reverse; the third disposes the info.
            var delete = new DeleteObjectInfo(target);

            var command = new ActionCommand(() =>
                {
                    delete.RestoreReferences();
                    ActiveScene.RegisterLayerItems(node);
                    
                    delete.RestoreHierarchy();

                    ObjectAddedCallback(target);
                },
                () =>
                {
                    delete.RemoveFromHierarchy();
                    ObjectRemovedCallback(delete.Target, delete.Parent);
                    ActiveScene.UnregisterLayerItems(node);
                    delete.RemoveReferences();
                },
                delete.Dispose, "");

            using (_undo.BeginGroupScope())
            {
                // The add has already happened above, so the command is registered with false.
                // DeleteObjects passes true because its removal happens only through the command.
                _undo.AddCommand(command, false);

                if (select)
                {
                    _selectionManager.Modify(() => _selectionManager.SingleSelect(target));
                }
            }
        }
        
        /// <summary>
        /// A timeline counts as open when it is the clip currently loaded in its matching player.
        /// </summary>
        private bool IsOpen(IXRTimeline timeline)
        {
            if(timeline is XRProcedure procedure)
                return this._proceduresPlayer.Clip == procedure;

            if(timeline is XRAnimation animation)
                return this._animPlayer.Clip == animation;
            
            return false;
        }

        /// <summary>
        /// Only the IXRTimeline on each listed transform itself is checked, not on its children;
        /// one open timeline blocks the whole delete.
        /// </summary>
        public bool CanDelete(IReadOnlyList<Transform> objects)
        {
            var timelines = objects
                .FilterSelect(o => o.GetComponent<IXRTimeline>());

            return !timelines.Any(IsOpen);
        }

        public void DeleteObjects(IReadOnlyList<Transform> objects)
        {
            // Only topmost entries get a DeleteObjectInfo, because a descendant moves with its
            // ancestor. For example, {A, A/B, C} yields infos for A and C only.
            var toDelete = objects
                .Where(obj => !objects.Any(other => other != obj && obj.IsChildOf(other)))
                .Select(t => new DeleteObjectInfo(t)).ToArray();

            // Non-default layer memberships of every layer item in the subtrees are captured now
            // so undo can restore them. Distinct is needed because with {A, A/B}, B's items are
            // collected twice and ToDictionary would throw on the duplicate key.
            var layerItems = objects
                .SelectMany(t => t.GetComponentsInChildren<XRLayerItem>())
                .Where(item => item != null)
                .Distinct()
                .ToDictionary(item => item, item => item.GetLayersWithoutDefault());

            using var edition = _undo.BeginGroupScope();
            
            // Deleted objects are removed from the selection inside the same undo group, before
            // the delete command runs.
            if (objects.Any(_selectionManager.Contains))
            {
                var cachedObjects = objects.ToArray();
                _selectionManager.Modify(() =>
                {
                    foreach (var obj in cachedObjects)
                        _selectionManager.Remove(obj);
                });
            }

            // The do action unregisters the layer items, then detaches each top-level object and
            // drops its references. The undo action restores the objects first and re-registers
            // the layers after, the reverse order.
            var command = new ActionCommand(() =>
                {
                    foreach (var item in layerItems.Keys)
                        item.UnregisterFromManager();

                    foreach (var obj in toDelete)
                    {
                        obj.RemoveFromHierarchy();
                        ObjectRemovedCallback(obj.Target, obj.Parent);
                        obj.RemoveReferences();
                    }
                },
                () =>
                {
                    foreach (var obj in toDelete)
                    {
                        obj.Undo();
                        ObjectAddedCallback(obj.Target);
                    }

                    foreach (var kvp in layerItems)
                        kvp.Key.RegisterWithLayers(kvp.Value);
                }, () =>
                {
                    foreach (var info in toDelete)
                    {
                        info.Dispose();
                    }
                }, "");

                _undo.AddCommand(command, true);
        }

        private void ObjectAddedCallback(Transform target)
        {
            _events.Invoke<ObjectAddedEvent>(new ObjectAddedEvent(target));
        }

        private void ObjectRemovedCallback(Transform target, Transform oldParent)
        {
            _events.Invoke<ObjectRemovedEvent>(new ObjectRemovedEvent(target, oldParent));
        }

        public void VerifySaveAndExecute(UnityAction callback, string saveMessage = "")
        {
            // With no scene, or a clean one, the callback runs at once and no dialog appears.
            if (ActiveScene == null || !IsSceneDirty)
            {
                callback.Invoke();
                return;
            }
            
            // Yes saves and then runs the callback, No runs it without saving, and Cancel does
            // nothing; the labels are localization keys.
            var yesButton = new DialogButton("{Text.Warning.Yes}", async () =>
            {
                await Save();
                callback.Invoke();
            });
            var noButton = new DialogButton("{Text.Warning.No}", callback);

            var cancelButton = new DialogButton("{Text.Warning.Cancel}", null);

            if (string.IsNullOrEmpty(saveMessage))
                saveMessage = "{Text.Save.Warning}";
            DialogBox.ShowDialog("Save", saveMessage.GetLocalizedText(), yesButton, noButton, cancelButton);
        }
    }
}
