/*
 * Handles drag-and-drop of scene files and library items onto the 3D viewport. Start registers one
 * typed handler per draggable component type in a type-keyed map, and OnDrop finds the first
 * registered component on the single dragged object and invokes that handler. While hovering, a
 * gizmo follows the point found by Raycast, which tries physics colliders first and then the
 * horizontal plane through the origin. With no active scene, only scene files and models are
 * accepted; a model dropped then builds a new project after a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class ViewportDropHandler : MonoBehaviour, IDropItemHandler
    {
        private CameraViewport _cameraViewport;
        
        public Transform DropGizmo;
        
        [Inject] private EditorSceneManager _sceneManager;
        [Inject] private EditorProjectManager _projManager;
        [Inject] private SceneIdUpdater _sceneIdUpdater;
        [Inject] private XREditorProjectLibrary _projectLibrary;
        [Inject] private LibraryMediaList _libraryMediaList;
        [Inject] private LibraryModelList _libraryModelList;
        [Inject] private ProjectsLibraryListView _libraryProjectList;
        [Inject] private SelectTargetWindow _selectTargetWindow;
        [Inject] private IDialogBox _dialogBox;
        [Inject] private IUndoManager _undo;

        /// <summary>
        /// Maps a draggable component type to a wrapper that casts the object back to that type. It
        /// is filled in Start and read by OnDrop and CanDrop, so a drop before Start finds no
        /// handler.
        /// </summary>
        private readonly Dictionary<Type, Action<Vector2, object>> _dropMap =
            new Dictionary<Type, Action<Vector2, object>>();
        
        /// <summary>
        /// True whenever a scene is active; it also decides whether the gizmo is shown during a
        /// hover.
        /// </summary>
        public bool HideDraggedItemOnHover => _sceneManager.ActiveScene != null;

        private void Awake()
        {
            _cameraViewport = GetComponent<CameraViewport>();
        }

        private void Start()
        {
            AddDropHandler<SceneFileItem>(DropAction_Scene);
            AddDropHandler<LibraryMediaItem>(DropAction_LibMedia);
            AddDropHandler<LibraryObjectItem>(DropAction_LibObject);
            AddDropHandler<LibraryModelItem>(DropAction_LibModel);
        }
        
        public void OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            if (HideDraggedItemOnHover)
                DropGizmo.gameObject.SetActive(true);
        }

        public void OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            // If neither a collider nor the ground plane is hit, for example when the ray points
            // away from the plane, the gizmo keeps its last pose.
            if (Raycast(screenPos, out Vector3 position, out Quaternion rotation))
            {
                DropGizmo.position = position;
                DropGizmo.rotation = rotation;
            }
        }

        public void OnEndHover(IReadOnlyList<Transform> draggableObjects)
        {
            if (HideDraggedItemOnHover)
                DropGizmo.gameObject.SetActive(false);
        }

        public void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            // Multi-object drags are ignored here, and CanDrop rejects them as well.
            if (draggableObjects.Count != 1)
                return;
            
            Transform draggableObject = draggableObjects[0];

            // If an object carries several registered components, the first key met while
            // enumerating the dictionary decides which handler runs.
            foreach (Type draggableType in _dropMap.Keys)
            {
                if (draggableObject.TryGetComponent(draggableType, out Component component))
                {
                    _dropMap[draggableType].Invoke(screenPos, component);
                    return;
                }
            }

            Debug.LogError("Unable to find a suitable drop method for \"" + draggableObject.name + "\"");
        }

        public bool CanDrop(IReadOnlyList<Transform> draggableObjects)
        {
            if (draggableObjects.Count != 1)
                return false;

            Transform draggableObject = draggableObjects[0];

            // Without an active scene, a scene file can still open a project and a model can still
            // create one, so only those two types are accepted.
            if (_sceneManager.ActiveScene == null)
            {
                return draggableObject.TryGetComponent<SceneFileItem>(out _) ||
                       draggableObject.TryGetComponent<LibraryModelItem>(out _);
            }

            return _dropMap.Keys.Any(type => draggableObject.TryGetComponent(type, out _)); 
        }
        
        /// <summary>
        /// Rotation always comes back as identity. Position comes from the nearest collider hit,
        /// otherwise from the y=0 plane. A ray from (0,10,0) pointing straight down with no
        /// colliders gives enter=10 and position (0,0,0). When both tests miss, it returns false
        /// and position stays zero.
        /// </summary>
        private bool Raycast(Vector2 screenPos, out Vector3 position, out Quaternion rotation)
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            
            Ray ray = _cameraViewport.GetWorldRay(screenPos);
            Plane plane = new Plane(Vector3.up, Vector3.zero);
        
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                position = hit.point;
                return true;
            }
            if (plane.Raycast(ray, out float enter))
            {
                position = ray.GetPoint(enter);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Dictionary.Add throws if the same T is registered twice. The `as` cast is only reached
        /// with a component that OnDrop found for that key type.
        /// </summary>
        private void AddDropHandler<T>(Action<Vector2, T> dropHandler) where T : class
        {
            _dropMap.Add(typeof(T), (screenPos, o) => dropHandler(screenPos, o as T));
        }

        private async void DropAction_Scene(Vector2 screenPos, SceneFileItem sceneFileItem)
        {
            // The return value is ignored, so a miss places the scene at the origin with no
            // rotation.
            Raycast(screenPos, out Vector3 targetPosition, out Quaternion targetRotation);

            // With no scene open, the dropped file is loaded as the project. If the library marks
            // it outdated, the load waits for the user to confirm with Yes.
            if (_projManager.ActiveScene == null)
            {
                if (_projectLibrary[sceneFileItem.Id].LocalStatus != XRFileStatus.Outdated)
                    _projManager.LoadProjectAsync(sceneFileItem.Data).Forget();
                else
                    DialogBox.ShowDialog("{Text.Alert}", "{Text.Warning.ProjectOutdated}", new DialogButton("{Text.Warning.Yes}", () => _projManager.LoadProjectAsync(sceneFileItem.Data).Forget()), new DialogButton("{Text.Warning.No}"));
            }
            else
            {
                // Dropping the active project into itself passes its data through _sceneIdUpdater
                // before adding it. Any other project's data is added unchanged.
                if (_projManager.ActiveProject.Id == sceneFileItem.Id)
                {
                    PhysicalXRFileProject newSceneData = await _sceneIdUpdater.Run(sceneFileItem.Data);

                    XRScene scene = await _sceneManager.AddProjectAsync(newSceneData);
                
                    scene.transform.SetPositionAndRotation(targetPosition, targetRotation);
                }
                else
                {
                    XRScene scene = await _sceneManager.AddProjectAsync(sceneFileItem.Data);
                
                    scene.transform.SetPositionAndRotation(targetPosition, targetRotation);
                }
            }
        }

        private void DropAction_LibObject(Vector2 screenPos, LibraryObjectItem libObjectItem)
        {
            Raycast(screenPos, out Vector3 targetPosition, out Quaternion targetRotation);
            // The prefab is looked up by the library id of the item and instantiated. The drop
            // rotation is applied on top of the prefab's own rotation.
            XRObject asset = XRAssetDatabase.FindAssetById<XRPrefabAsset>(LibraryObjectUtils.GetLibraryId(libObjectItem.Data)).CreateInstance<XRObject>();
            asset.transform.SetPositionAndRotation(targetPosition, targetRotation * asset.transform.rotation);

            if (asset is QrCodeLibObject qrCode)
            {
                // Collects the payloads of every other QR object in the scene. First throws
                // InvalidOperationException when every default payload is already taken.
                string[] usedCodes = FindObjectsOfType<QrCodeLibObject>().Where(q => q != qrCode).Select(q => q.QrCodeData).ToArray();
                string firstUnused = QrCodeLibObject.DefaultCompatibleDatas().First(code => !usedCodes.Contains(code));
            
                qrCode.QrCodeData = firstUnused;
                // The chosen payload is appended to the object name, e.g. "_" followed by the
                // code.
                asset.name += "_" + firstUnused;
            }
            
            _sceneManager.AddObject(asset);

            // A freshly dropped spline gets two starting points one unit apart along x, added
            // after the object is registered with the scene.
            if (asset is XRSpline spline)
            {
                spline.AddPoint(Vector3.zero);
                spline.AddPoint(Vector3.right);
            }
        }

        private void DropAction_LibMedia(Vector2 screenPos, LibraryMediaItem draggedItem)
        {
            // Adds every selected media item plus the dragged one. Distinct keeps the dragged item
            // from being added twice when it is already selected.
            IEnumerable<LibraryMediaData> draggedData = _libraryMediaList.SelectedItems.Concat(draggedItem).Distinct().Select(i => i.Data);
            
            foreach (LibraryMediaData draggedAsset in draggedData)
            {
                MediaAsset assetData = draggedAsset.Asset;
                string path = draggedAsset.Path;

                if (path != null)
                {
                    // The whole file is read into memory, and File.ReadAllBytes throws if the path
                    // does not exist.
                    byte[] fileData = File.ReadAllBytes(path);
                    _sceneManager.AddAsset(fileData, assetData.Clone());
                }
                else
                {
                    Debug.LogError("File path for " + assetData.Target.name + " not found");
                }
            }
        }

        private void DropAction_LibModel(Vector2 screenPos, LibraryModelItem draggedItem)
        {
            // With a scene open, models are added straight away. Otherwise the user must confirm
            // creating a project, and Cancel does nothing.
            if (_sceneManager.ActiveScene != null)
            {
                DropModel(screenPos, draggedItem);
                return;
            }
            
            _dialogBox.ShowDialog("{Text.Alert}", "{Text.CreateProjectFromModelDialog}", DialogBox.YesCancel(() =>
            {
                DropModel(screenPos, draggedItem);
            }));
        }

        private async void DropModel(Vector2 screenPos, LibraryModelItem draggedItem)
        {
            IEnumerable<LibraryModelItem> draggedData = _libraryModelList.SelectedItems
                .Concat(draggedItem)
                .Distinct();

            // The dragged item is moved to the front, so it is handled first. Each iteration
            // checks the active scene again before choosing between adding the model and creating
            // a project from it.
            List<LibraryModelItem> list = draggedData.ToList();
            list.Remove(draggedItem);
            list.Insert(0, draggedItem);

            foreach (LibraryModelItem draggedAsset in list)
            {
                LibraryModelData data = draggedAsset.Data;

                if (_sceneManager.ActiveScene != null)
                {
                    AddModelToScene(screenPos, data);
                }
                else
                {
                    // Awaited, so the next model is handled only after this project creation
                    // finishes.
                    await _projManager.FromModel(_projectLibrary.CreateEmpty(data.Name), data);
                }
            }
        }

        /// <summary>
        /// DropModel does not await this method, so each model is placed without waiting for the
        /// previous one to load.
        /// </summary>
        private async void AddModelToScene(Vector2 screenPos, LibraryModelData data)
        {
            Raycast(screenPos, out Vector3 targetPosition, out Quaternion targetRotation);

            XRModel instance = await _sceneManager.AddModel(data);
            instance.Position = targetPosition;
            // The drop rotation is multiplied on the right of the model's own rotation, unlike
            // DropAction_LibObject, where it goes on the left.
            instance.Rotation = instance.Rotation * targetRotation;
        }
    }
}
