/*
 * Ties the editor shell UI to project and undo events. Awake reads the views that Constructor
 * stores, caches the SceneEditorView ones and subscribes handlers on the event system. Dirty state
 * compares the newest undo command matching CheckGroup(string.Empty) with the one recorded at the
 * last save. The window title shows product, version and project name, with "*" when dirty.
 * Loading a project shows and notifies the scene views, and unloading notifies and hides them.
 * Actions that replace the project go through CheckIfCanExecute, which refuses while a conversion
 * is running and otherwise defers to the scene manager's save check.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProj.Events;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;
using TMPro;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    public class EditorScene : MonoBehaviour
    {
        public string FocusView { get; private set; }

        public TextMeshProUGUI AppTitleText;

        private IEventSystem _eventSystem;
        private ConversionManager _converter;
        private EditorSceneManager _sceneManager;
        private PresentationLoader _presentation;
        private IXRProjectManager _projectManager;
        private IReadOnlyList<EditorView> _editorViews;

        /// <summary>
        /// The command that was newest when the project was last saved; the scene counts as clean
        /// while _lastElement is this same reference.
        /// </summary>
        private ICommandUndoRedo _lastSaved;
        /// <summary>
        /// The current newest matching undo command, or null if there is none; null matches null
        /// after a load, so a freshly loaded project starts clean.
        /// </summary>
        private ICommandUndoRedo _lastElement;
        
        [Inject]
        private IAnimationPlayer _animPlayer;
        [Inject]
        private IProceduresPlayer _proceduresPlayer;
        /// <summary>
        /// Filled once in Awake and used for selection, load and unload handling.
        /// </summary>
        private SceneEditorView[] _sceneRelatedViews;

        [Inject]
        public void Constructor(
            IReadOnlyList<EditorView> views,
            IEventSystem eventSystem,
            ConversionManager converter,
            EditorSceneManager sceneManager,
            PresentationLoader presentation,
            IXRProjectManager projectManager
            )
        {
            _editorViews = views;
            _converter = converter;
            _eventSystem = eventSystem;
            _sceneManager = sceneManager;
            _presentation = presentation;
            _projectManager = projectManager;
        }

        private void Awake()
        {
            // Keeps only the views that are SceneEditorView.
            _sceneRelatedViews = _editorViews.FilterCast<SceneEditorView>().ToArray();
            
            _presentation.OnTaskError.AddListener(Debug.LogError);
            _eventSystem.AddListener<UndoStackChanged>(UndoStackChanged);
            // A click only records the view id as the focus; nothing else reacts here.
            _eventSystem.AddListener<EditorViewClicked>(clicked => SetFocus(clicked.id));
            _eventSystem.AddListener<TransformSelectionChanged>(HierarchySelectionChanged);
            _eventSystem.AddListener<EditorProjectRenamedEvent>((_) => UpdateTitle());
            _eventSystem.AddListener<ProjectSavedEvent>(OnProjectSaved);
            _eventSystem.AddListener<ProjectLoadedEvent>(ProjectLoaded);
            _eventSystem.AddListener<ProjectUnloadedEvent>(ProjectUnloaded);
        }

        private void Start()
        {
            RemoveTitle();
            // Scene views stay hidden until a ProjectLoadedEvent shows the ones flagged
            // ShowOnLoadScene.
            _sceneRelatedViews.ForEach((view) => view.Hide());
        }

        private void OnDestroy()
        {
            PointerManager.Reset();
        }

        private void OnProjectSaved(ProjectSavedEvent args)
        {
            // Marks whatever command is newest now as the saved point.
            _lastSaved = _lastElement;
            UpdateDirtyState();
        }

        private void UndoStackChanged(UndoStackChanged changed)
        {
            // Without an active scene, stack changes are ignored and _lastElement keeps its old
            // value.
            if (_sceneManager.ActiveScene == null)
            {
                return;
            }

            // Takes the first command in the stack's order that passes CheckGroup(string.Empty),
            // or null if none does.
            _lastElement = changed.Stack.FirstOrDefault((command) => command.CheckGroup(string.Empty));
            UpdateDirtyState();
        }

        private void UpdateDirtyState()
        {
            // Reference comparison of the two commands: after saving at command A, any change that
            // makes another command newest sets dirty, and getting back to the same A instance
            // clears it.
            _sceneManager.IsSceneDirty = !(_lastElement == _lastSaved);
            UpdateTitle();
        }

        private void HierarchySelectionChanged(TransformSelectionChanged changed)
        {
            foreach (var view in _sceneRelatedViews)
            {
                view.SelectionChanged(changed.Items);
            }
        }

        /// <summary>
        /// The callback runs only through VerifySaveAndExecute; during a conversion a warning
        /// dialog is shown and the callback is dropped.
        /// </summary>
        public void CheckIfCanExecute(UnityAction callback)
        {
            if (_converter.IsConverting)
            {
                DialogBox.ShowDialog(XRProjBase.Localization.Text.Warning, XRProjBase.Localization.Text.ConversionInProgress);
                return;
            }

            _sceneManager.VerifySaveAndExecute(callback);
        }
        
        public void LoadPresentation(IXRProject file, JoinPresentationOptions options, object extraData)
        {
            // The whole load is deferred into the callback, so nothing is unloaded if the check
            // refuses.
            CheckIfCanExecute(() =>
            {
                if (_projectManager.ActiveProject != null)
                {
                    // The current project is unloaded first, then both players are closed before
                    // the new project loads.
                    _projectManager.UnloadProject();
                }

                _proceduresPlayer.Close();
                _animPlayer.Close();
                _presentation.LoadProject(file, options, extraData);
            });
        }
        
        private void UpdateTitle()
        {
            var title = _sceneManager.ProjectName;
            if (_sceneManager.IsSceneDirty)
            {
                title += "*";
            }

            SetTitle(title);
        }
        
        private void SetTitle(string title)
        {
            // Produces "<product> <version> - <title>"; RemoveTitle uses the same text without the
            // project part.
            AppTitleText.text = Application.productName + " " + Application.version + " - " + title;
        }

        private void RemoveTitle()
        {
            AppTitleText.text = Application.productName + " " + Application.version;
        }
        
        /// <summary>
        /// Checks views in order and returns true at the first one with a matching id that reports
        /// the mouse over it.
        /// </summary>
        public bool IsMouseOver(string viewId)
        {
            for (int i = 0; i < _editorViews.Count; i++)
            {
                var view = _editorViews[i];
                if (view.Id == viewId && view.IsMouseOver)
                {
                    return true;
                }
            }

            return false;
        }

        private void ProjectLoaded(ProjectLoadedEvent projectLoadedEvent)
        {
            _lastSaved = null;
            _lastElement = null;
            // Both references are null here, so the scene is marked clean and the title gets no
            // "*".
            UpdateDirtyState();

            var activeScene = projectLoadedEvent.Scene;
            foreach (var view in _sceneRelatedViews)
            {
                // Only flagged views are shown, but every scene view still gets ProjectLoaded.
                if(view.ShowOnLoadScene)
                    view.Show();
                
                view.ProjectLoaded(activeScene);
            }
        }

        private void ProjectUnloaded(ProjectUnloadedEvent projectUnloadedEvent)
        {
            RemoveTitle();

            foreach (var view in _sceneRelatedViews)
            {
                // Each view is told about the unload before it is hidden.
                view.ProjectUnloaded(projectUnloadedEvent.Scene);
                view.Hide();
            }
        }
        
        private void SetFocus(string viewId)
        {
            FocusView = viewId;
        }
    }
}
