/*
 * Drives the editor in the Lobby scene that EditorSceneTest loads. Each test opens the editor,
 * usually creates a project named "Plant", edits it, and checks the views, the dirty flag, the
 * title text, the dialogs and the engine's quit request. Buttons are pressed by invoking their
 * onClick directly. Dialog buttons are looked up by their localisation-key text after one frame
 * has been stepped. Asynchronous work such as saving or model conversion is waited for with Pump.
 * The last test feeds pointer events straight to the separator handle and reads the two panels'
 * preferred heights.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProj.Events;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's start-up in the Lobby scene: its views bound, the dirty flag and
    /// title following the undo stack and saving, the save prompt before quitting and other actions,
    /// and the split panels.
    /// </summary>
    public class EditorStartupTests : EditorSceneTest
    {
        /// <summary>
        /// Resolved from the scene context on every access, so it is only usable after OpenEditor
        /// has set Context.
        /// </summary>
        private EditorScene Editor => Container.Resolve<EditorScene>();

        [Fact]
        public void TheLobbyLoadsWithTheEditorsViewsBoundAndAProjectShowsTheSceneViews()
        {
            OpenEditor();

            var views = Container.Resolve<IReadOnlyList<EditorView>>();
            foreach (var type in new[] { typeof(HierarchyView), typeof(LayersView), typeof(ViewportView), typeof(InspectorView),
                         typeof(PresentationView), typeof(Html5RunnerWindow), typeof(AnimationsView), typeof(ProceduresView),
                         typeof(LibraryMediaView), typeof(LibraryModelView), typeof(SceneLibraryView) })
                Assert.Contains(views, v => v.GetType() == type);
            // Scene views stay hidden until a project is open.
            Assert.False(View<HierarchyView>().IsVisible);
            // With no project open the title has no " - " separator; once a project opens, its
            // name is appended after " - ".
            Assert.DoesNotContain(" - ", Editor.AppTitleText.text);

            CreateProject("Plant");

            Assert.True(View<HierarchyView>().IsVisible);
            Assert.True(View<ViewportView>().IsVisible);
            Assert.EndsWith(" - Plant", Editor.AppTitleText.text);
        }

        [Fact]
        public void AnEditMarksTheSceneDirtyUndoAndSavingClearIt()
        {
            OpenEditor();
            CreateProject("Plant");
            Assert.False(SceneManager.IsSceneDirty);
            Assert.NotNull(ActiveScene.PreviewImage);

            AddObject<XRObject>("Pump");
            Assert.True(SceneManager.IsSceneDirty);
            // The trailing "*" is the dirty marker in the title.
            Assert.EndsWith(" - Plant*", Editor.AppTitleText.text);
            // Undoing the single add brings the scene back to clean, and redoing it makes it dirty
            // again, so dirtiness follows the position in the undo stack rather than whether any
            // edit ever happened.
            Undo.TryUndo();
            Assert.False(SceneManager.IsSceneDirty);
            Undo.TryRedo();
            Assert.True(SceneManager.IsSceneDirty);

            // The save is converted to a Task so Pump can poll IsCompleted while frames run, and
            // GetResult then rethrows any exception the save raised.
            var saving = SceneManager.Save().AsTask();
            Assert.True(Pump(() => saving.IsCompleted));
            saving.GetAwaiter().GetResult();
            Assert.False(SceneManager.IsSceneDirty);
            Assert.EndsWith(" - Plant", Editor.AppTitleText.text);
        }

        /// <summary>
        /// Looked up again on each access by the child name "Close" under the EditorWindowActions
        /// object.
        /// </summary>
        private static Button Close => Object.FindObjectOfType<EditorWindowActions>().transform.Find("Close").GetComponent<Button>();

        /// <summary>The open dialog's button (the buttons of a dialog shown before go at the frame's end).</summary>
        private static Button DialogButton(string text)
        {
            // The extra frame lets a previously shown dialog's buttons go away; Single then throws
            // unless exactly one active ButtonFX carries this text.
            StandInEngine.Step();
            return Object.FindObjectsOfType<ButtonFX>().Single(b => b.gameObject.activeSelf && b.Text == text).GetButton();
        }

        [Fact]
        public void QuittingWithUnsavedChangesAsksCancelStaysAndYesSavesThenQuits()
        {
            OpenEditor();
            CreateProject("Plant");
            AddObject<XRObject>("Pump");

            // With unsaved changes, Close shows the save prompt instead of requesting a quit.
            Close.onClick.Invoke();
            Assert.False(StandInEngine.QuitRequested);
            DialogButton("{Text.Warning.Cancel}").onClick.Invoke();
            // Cancel only closes the prompt: no quit is requested and the scene stays dirty.
            StandInEngine.Step();
            Assert.False(StandInEngine.QuitRequested);
            Assert.True(SceneManager.IsSceneDirty);

            Close.onClick.Invoke();
            DialogButton("{Text.Warning.Yes}").onClick.Invoke();
            // Yes saves first and quits afterwards, so the quit request arrives only after frames
            // have been pumped, and by then the scene is clean.
            Assert.True(Pump(() => StandInEngine.QuitRequested));
            Assert.False(SceneManager.IsSceneDirty);
        }

        [Fact]
        public void AnsweringNoQuitsWithoutSaving()
        {
            OpenEditor();
            CreateProject("Plant");
            AddObject<XRObject>("Pump");

            Close.onClick.Invoke();
            DialogButton("{Text.Warning.No}").onClick.Invoke();

            // No requests the quit at once, with no pumping needed, and leaves the changes
            // unsaved.
            Assert.True(StandInEngine.QuitRequested);
            Assert.True(SceneManager.IsSceneDirty);
        }

        [Fact]
        public void CreatingAProjectWithUnsavedChangesAsksAndYesSavesClosesAndOpensTheNewProjectDialog()
        {
            OpenEditor();
            CreateProject("Plant");
            AddObject<XRObject>("Pump");
            var saved = 0;
            // Counts the saves, so the check below shows that Yes saved exactly once.
            Container.Resolve<IEventSystem>().AddListener<ProjectSavedEvent>(_ => saved++);
            // The true argument includes inactive objects, which is needed because the dialog is
            // hidden until it is shown.
            var dialog = Object.FindObjectOfType<CreateProjectDialog>(true);

            View<SceneLibraryView>().transform.Find("Create").GetComponent<Button>().onClick.Invoke();
            // Pressing Create keeps the project open while the prompt waits for an answer.
            Assert.NotNull(ActiveScene);
            DialogButton("{Text.Warning.Yes}").onClick.Invoke();

            // After Yes, the project is saved, then closed (ActiveScene becomes null), then the
            // create dialog is activated.
            Assert.True(Pump(() => dialog.gameObject.activeSelf));
            Assert.Equal(1, saved);
            Assert.Null(ActiveScene);
        }

        [Fact]
        public void QuittingWhileAModelConvertsIsRefusedWithAWarning()
        {
            OpenEditor();
            // The GLB built by ModelImportTests is written under DataPath so the model library can
            // convert it.
            var path = System.IO.Path.Combine(DataPath, "Pump.glb");
            System.IO.File.WriteAllBytes(path, ModelImportTests.BuildGlb());
            var converter = Container.Resolve<ConversionManager>();
            // The user clicks Close while the model converts.
            string warning = null;
            // Close is pressed from inside a progress callback, so it lands while the conversion
            // is still running; the dialog's text is captured at that moment.
            converter.OnConversionProgress.AddListener(_ =>
            {
                Close.onClick.Invoke();
                warning = ((IDialogBox)DialogBox.Instance).Content;
            });

            Container.Resolve<ModelLibraryManager>().Convert(path);

            // Waits both for the conversion to end and for the warning to have been captured.
            Assert.True(Pump(() => !converter.IsConverting && warning != null));
            Assert.False(StandInEngine.QuitRequested);
            Assert.Equal("{Text.ConversionInProgress}".GetLocalizedText(), warning);
            // No project is open and nothing is converting, so Close now quits directly.
            Close.onClick.Invoke();
            Assert.True(StandInEngine.QuitRequested);
        }
    
        /// <summary>
        /// A left-button pointer event with no event system behind it, carrying only a screen
        /// position.
        /// </summary>
        private static UnityEngine.EventSystems.PointerEventData Pointer(Vector2 position) =>
            new UnityEngine.EventSystems.PointerEventData(null) { position = position, button = UnityEngine.EventSystems.PointerEventData.InputButton.Left };

        [Fact]
        public void DraggingTheSeparatorTradesHeightBetweenTheHierarchyAndTheLayersDownToAMinimum()
        {
            OpenEditor();
            var handle = Object.FindObjectOfType<SeparatorHandle>();
            var (top, bottom) = (handle.Element1.Element, handle.Element2.Element);
            Assert.NotNull(handle.Element1.GetComponentInChildren<HierarchyView>(true));
            // The top panel starts at 296.
            Assert.Equal(296, top.preferredHeight);
            // The top container's top left corner, on the screen.
            Vector2 corner = handle.Element1.transform.position;

            // Pressing 300 below the corner and dragging to 200 below moves the pointer 100 up.
            // The top shrinks from 296 to 196 and the bottom grows by the same 100 to 392, so the
            // 588 total is kept.
            handle.OnPointerDown(Pointer(corner + new Vector2(10, -300)));
            handle.OnDrag(Pointer(corner + new Vector2(10, -200)));
            Assert.Equal((196f, 392f), (top.preferredHeight, bottom.preferredHeight));

            // From the press at -300, a drag to -40 is 260 up, which would leave 296 - 260 = 36;
            // the top is held at its 100 minimum instead.
            handle.OnDrag(Pointer(corner + new Vector2(10, -40)));
            Assert.Equal(100, top.preferredHeight);
            // Releasing ends the drag started by OnPointerDown.
            handle.OnPointerUp(Pointer(corner + new Vector2(10, -40)));
        }
    }
}
