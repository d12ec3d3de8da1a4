/*
 * Drives the editor's central 3D view. It reacts to editor events by showing the loading screen,
 * pausing the camera and enabling the toolbar, and it offers a drop-to-ground action. Dependencies
 * come through the Zenject-injected Constructor, and Start wires the event listeners, the Shift+D
 * hotkey, the drop button and the full-screen toggle. The toolbar cannot be used from Start until
 * a scene loads, and again after a project unloads. Dropping moves each selected transform down
 * onto hit geometry or the y=0 plane, inside one undo group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProj.Events;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Main, center view of the editor.
    /// Holds all the controls that allow you to interact with the 3D scene.
    /// </summary>
    public class ViewportView : EditorView
    {
        public const string VIEW_ID = "Viewport";
        public override string Id => VIEW_ID;

        /// <summary>
        /// FormerlySerializedAs keeps scene and prefab values saved under the old field name
        /// Viewport.
        /// </summary>
        [FormerlySerializedAs("Viewport")] public CameraViewport cameraViewport;

        public ViewportCameraInput Camera { get; private set; }

        [SerializeField] private CanvasGroup _toolbar;

        [SerializeField] private Button _dropToGround;

        [SerializeField] private Toggle _fullScreenToggle;
        [SerializeField] private RectTransform _fullScreenParent;

        private Transform _originalParent;

        private LoadingScreen _loadingScreen;
        private IHotkeyManager _hotkeys;
        private ISelectionManager _selection;
        private IUndoManager _undo;

        /// <summary>
        /// Zenject calls this to inject dependencies, and Start uses _hotkeys and _selection, so
        /// injection must happen before it.
        /// </summary>
        [Inject]
        public void Constructor(LoadingScreen loadingScreen, ViewportCameraInput viewportCameraInput, IHotkeyManager hotkeys, ISelectionManager selection, IUndoManager undo)
        {
            _selection = selection;
            _loadingScreen = loadingScreen;
            Camera = viewportCameraInput;
            _hotkeys = hotkeys;
            _undo = undo;
        }

        private void Start()
        {
            EventSystem.AddListener<EditorSceneBeginLoadEvent>(SceneBeginLoad);
            EventSystem.AddListener<EditorSceneLoadedEvent>(SceneLoaded);
            EventSystem.AddListener<EditorSceneLoadErrorEvent>(SceneLoadError);

            EventSystem.AddListener<EditorBeginAsyncEvent>(BeginAsyncTask);
            EventSystem.AddListener<EditorEndAsyncEvent>(EndAsyncTask);

            _hotkeys.RegisterCommand("Drop", VIEW_ID, true, DropSelection, KeyCode.D, HotkeyFlags.Shift);

            EventSystem.AddListener<ProjectUnloadedEvent>(ProjectUnloaded);

            _selection.OnSelectionChanged += SelectionChanged;

            _dropToGround.onClick.AddListener(delegate { DropSelection(); });
            
            _toolbar.interactable = false;

            _fullScreenToggle.SetIsOnWithoutNotify(false);
            _fullScreenToggle.onValueChanged.AddListener(SetFullScreen);
            
            // Stored in Start, before any toggle, so SetFullScreen can move the view back where it
            // started.
            _originalParent = transform.parent;
        }

        private void BeginAsyncTask(EditorBeginAsyncEvent task)
        {
            _loadingScreen.SetStatus("{Text.Loading}", true);
            _loadingScreen.Show(0.5f);
            // The camera stays disabled until the matching EndAsyncTask turns it back on.
            Camera.CameraComponent.enabled = false;
        }

        private void EndAsyncTask(EditorEndAsyncEvent task)
        {
            _loadingScreen.Hide();
            Camera.CameraComponent.enabled = true;
        }

        private void SceneBeginLoad(EditorSceneBeginLoadEvent sceneBeginLoad)
        {
            _loadingScreen.SetStatus("{Text.Loading}", true);
            _loadingScreen.Show(0.5f);
        }

        private void SceneLoaded(EditorSceneLoadedEvent sceneLoaded)
        {
            Hotspot home = sceneLoaded.Scene.Home;
            // A scene without a Home hotspot keeps the current camera view.
            if (home != null)
                cameraViewport.GoTo(home);

            _toolbar.interactable = true;
        }

        private void SceneLoadError(EditorSceneLoadErrorEvent e)
        {
            DialogBox.ShowDialog("{Text.Error}", e.Exception.Message);
        }

        private void ProjectUnloaded(ProjectUnloadedEvent @event)
        {
            _toolbar.interactable = false;
        }

        private void SelectionChanged(IReadOnlyList<Transform> selection)
        {
            _dropToGround.interactable = !selection.IsNullOrEmpty();
        }

        private void SetFullScreen(bool fullScreen)
        {
            // SetParentAndFit reparents the RectTransform under the full-screen container, or back
            // under the parent recorded in Start.
            GetComponent<RectTransform>().SetParentAndFit(fullScreen ? _fullScreenParent : _originalParent);

            // Last sibling renders on top of others because we're using a Canvas Overlay
            if (fullScreen)
            {
                transform.SetAsLastSibling();
            }
        }

        public void DropSelection()
        {
            if (_selection.Count < 0)
            {
                return;
            }

            // One group scope makes all the per-object moves undo and redo as a single step.
            using (_undo.BeginGroupScope())
            {
                foreach (Transform selection in _selection)
                {
                    DropObject(selection);
                }
            }
        }

        /// <summary>
        ///  Drops object to the ground by casting a ray to find the ground then setting the object's position.
        /// </summary>
        private void DropObject(Transform selection)
        {
            var bounds = selection.CalculatePreciseMeshBounds(Space.World);
            // This is the lowest world-space point of the meshes. The ray starts there, at the
            // object's x and z, so the gap is measured from the object's bottom, not its pivot.
            var translationYOffset = bounds.min.y;
  
            var previousPosition = selection.position;
            var downRay = new Ray(new Vector3(previousPosition.x, translationYOffset, previousPosition.z), Vector3.down);

            var hitPoint = Vector3.zero;
            var hit = false;

            // Trace to geometry

            if (Physics.Raycast(downRay, out var hitInfo))
            {
                hitPoint = hitInfo.point;
                hit = true;
            }
            else
            {
                // Trace to ground-plane
                var ground = new Plane(Vector3.up, Vector3.zero);
                // The ray points down, so it reaches the plane only when it starts above y=0;
                // otherwise hit stays false and the object is left where it is.
                if (ground.Raycast(downRay, out var distance))
                {
                    hitPoint = downRay.GetPoint(distance);
                    hit = true;
                }
            }

            if (hit)
            {
                // Example: a bottom at y=2 and a hit at y=0.5 give an offset of 1.5, so the object
                // moves down 1.5 and its bottom rests at 0.5.
                var offset = translationYOffset - hitPoint.y;
                selection.Translate(Vector3.down * offset, Space.World);
                var postPosition = selection.position;
            
                void Apply(Vector3 position) => selection.position = position;
                
                // The move has already been applied above. The command stores both positions, so
                // redo reapplies postPosition and undo restores previousPosition.
                _undo.AddCommand(() => Apply(postPosition), () => Apply(previousPosition), false, "");
            }
        }
    }
}
