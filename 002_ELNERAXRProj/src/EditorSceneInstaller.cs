/*
 * Wires the editor scene's services into a Zenject container. Scene objects set in the inspector
 * are bound as instances, components already in the scene are found in the hierarchy, and plain
 * classes are created once per container. InstallBindings does all the binding in one pass, with
 * the two private helpers adding to the same Container. Bindings marked NonLazy are built when the
 * container starts; the rest are built when first requested.
 */
using ELNERA.BaseUnity;
using ELNERA.BaseUnity.Internal;
using ELNERA.XRPlatform;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class EditorSceneInstaller : MonoInstaller
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that scenes saved under the old field name "Editor"
        /// when they load.
        /// </summary>
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("Editor")]
        private EditorScene _editor;

        [SerializeField]
        private Toast _toast;

        [SerializeField]
        private PivotEditor _pivotEditor;

        [SerializeField]
        private RectTransform _windowParent;

        [SerializeField]
        private ConversionManager _converter;

		[SerializeField]
		private TransformGizmoHandler _gizmosHandler;

		[SerializeField]
        private DragAndDropService _dragAndDropService;

		[SerializeField]
        private HierarchyIconService _hierarchyIconService;

		[SerializeField]
		private FlexibleColorPicker _colorPicker;

		[SerializeField]
		private TagSelectorWindow _tagSelectorWindow;

		[SerializeField]
		private InspectorItem _inspectorItemPrefab;

		[SerializeField]
		private SelectTargetWindow _targetWindowPrefab;

		[SerializeField]
		private CreateProjectDialog _createProjectDialog;

        public override void InstallBindings()
        {
            Container.Bind<IProjectTemplateSettings>().To<ProjectTemplateSettings>().AsSingle();
            Container.Bind<SceneIdUpdater>().AsSingle();
            Container.Bind<ViewportCameraInput>().FromComponentInHierarchy().AsSingle();
            Container.Bind<AudioRecorderService>().AsSingle();
            Container.Bind<InspectorProperties>().FromResources("InspectorProperties").AsSingle();
            // ContextMenuPanel.Instance is read when InstallBindings runs, not when the panel is
            // later injected.
            Container.Bind<ContextMenuPanel>().FromInstance(ContextMenuPanel.Instance);
            Container.BindInterfacesTo<ColorPaletteService>().AsSingle();
            Container.Bind<Toast>().FromInstance(_toast);
            Container.BindInterfacesAndSelfTo<HierarchyIconService>().FromInstance(_hierarchyIconService);
            Container.BindInterfacesAndSelfTo<LibraryIconService>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<DragAndDropService>().FromInstance(_dragAndDropService);
			Container.Bind<IEventSystem>().To<XREventSystem>().AsSingle();
			Container.Bind<IComponentHandlerService>().To<ComponentHandlerService>().AsSingle();
			Container.Bind<IUndoManager>().To<UndoManager>().FromComponentsInHierarchy().AsSingle();
			Container.Bind<ISelectionManager>().To<SelectionManager>().FromComponentInHierarchy().AsSingle();
			Container.Bind<IDisposeableService>().To<DisposeableService>().FromNewComponentOnNewGameObject().AsSingle();
			// NonLazy makes the exception catcher get created at container start without anything
			// requesting it.
			Container.BindInterfacesAndSelfTo<XRExceptionCatcher>().AsSingle().NonLazy();
            Container.Bind<LibraryBulkActions>().AsSingle();
			Container.Bind<LibraryMediaList>().FromComponentInHierarchy().AsSingle();
			Container.Bind<LibraryModelList>().FromComponentInHierarchy().AsSingle();
			Container.Bind<ProjectsLibraryListView>().FromComponentInHierarchy().AsSingle();
			// The lambda reads _inspectorItemPrefab on first resolve, and AsSingle then gives
			// every consumer that same wrapper.
			Container.Bind<Prefab<InspectorItem>>().FromMethod(() => new Prefab<InspectorItem>(_inspectorItemPrefab)).AsSingle();
			SingletonBinding<HotkeyManager>();
			SingletonBinding<MediaLibraryManager>();
			SingletonBinding<ModelLibraryManager>();
			Container.BindInstances(_editor, _converter, _pivotEditor, _gizmosHandler);
			// The clip processors that move the camera (frame target, hotspot) move the viewport's.
			Container.Bind<XRProjBase.FrameCamera>().To<EditorFrameCamera>().FromComponentInHierarchy().AsSingle();
			InstallTargetWindow();
			Container.Bind<IColorPicker>().To<FlexibleColorPicker>().FromInstance(_colorPicker);
			Container.Bind<ITagSelectorWindow>().To<TagSelectorWindow>().FromInstance(_tagSelectorWindow);
			Container.Bind<CreateProjectDialog>().FromInstance(_createProjectDialog);
        }
        /// <summary>
        /// Each call gives T its own new GameObject, grouped under a "[SINGLETONS]" object and
        /// bound to T and all its interfaces. NonLazy creates it eagerly, and T must be a Component
        /// so that FromNewComponentOnNewGameObject can add it.
        /// </summary>
        private void SingletonBinding<T>() where T : Component
        {
            Container.BindInterfacesAndSelfTo<T>()
                .FromNewComponentOnNewGameObject()
                .UnderTransformGroup("[SINGLETONS]")
                .AsSingle()
                .NonLazy();
        }
        /// <summary>
        /// The window prefab is instantiated under _windowParent only when SelectTargetWindow is
        /// first requested, and AsSingle makes later requests reuse it. Instantiating through the
        /// Container also injects dependencies into the prefab's components.
        /// </summary>
        private void InstallTargetWindow()
        {
            Container.Bind<SelectTargetWindow>()
                .FromMethod(_ => Container.InstantiatePrefabForComponent<SelectTargetWindow>(_targetWindowPrefab.gameObject, _windowParent)).AsSingle();
		}
	}
}
