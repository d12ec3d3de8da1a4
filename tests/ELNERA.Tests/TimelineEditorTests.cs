/*
 * Contains two test classes for the editor's animation UI. TimelineEditorTests builds a minimal
 * timeline UI under an inactive root in its constructor: a grid, a track tree, rows, a drawer and
 * playback buttons. It wires these into a TimelineInstaller by private field name, opens them in
 * an animation scene context, and tests the drawer, clip dragging, undo and the analyzer through
 * that context's container. AnimationsViewTests opens the full editor through EditorSceneTest and
 * drives the Animations, Hierarchy and Procedures views through buttons, menus and key presses,
 * checking each action and its undo. Frame steps between actions let components react on their
 * next update.
 */
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's animation timeline: an animation opened in the timeline as the
    /// TimelineInstaller binds it, clips moved with grid snap and undo, the no-overlap rule of a
    /// track, and the pre-extrapolation analysis.
    /// </summary>
    public class TimelineEditorTests : StandInTest
    {
        /// <summary>
        /// The editor services the timeline rests on (EditorSceneInstaller binds them in the editor).
        /// </summary>
        private class EditorServicesInstaller : MonoInstaller
        {
            /// <summary>
            /// NonLazy creates the hotkey and undo managers as soon as the container is built, so
            /// key presses and undo records have a receiver from the start. The icon services get
            /// empty icon tables.
            /// </summary>
            public override void InstallBindings()
            {
                Container.Bind<IEventSystem>().To<XREventSystem>().AsSingle();
                Container.BindInterfacesAndSelfTo<HotkeyManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
                Container.BindInterfacesAndSelfTo<UndoManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
                Container.Bind<IHierarchyIconService>().FromInstance(
                    Create<HierarchyIconService>("HierarchyIcons", h => h.Icons = new HierarchyIconService.IconData[0]));
                Container.Bind<ITypeIconService>().FromInstance(
                    Create<TrackIconService>("TrackIcons", h => h.Icons = new TrackIconService.IconData[0]));
                // The constructor assigns DragAndDrop before it opens the context, so this binding
                // hands the timeline the service created there.
                Container.Bind<IDragAndDropService>().FromInstance(DragAndDrop);
            }
        }

        /// <summary>
        /// DragAndDrop is static so the nested installer can read it. Each test's constructor
        /// overwrites it, and parallel test runs are disabled for the whole assembly, so two tests
        /// never share it at once.
        /// </summary>
        private static IDragAndDropService DragAndDrop;
        private readonly DiContainer _container;
        private readonly TimelineDrawer _drawer;
        private readonly ClipDragAndDropManager _dragAndDrop;

        public TimelineEditorTests()
        {
            var root = new GameObject("Editor");
            // The root stays inactive while its components are added and their fields are set, so
            // none of them is enabled before it is wired.
            root.SetActive(false);
            var player = root.AddComponent<AnimationPlayer>();
            var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            canvas.transform.SetParent(root.transform, false);

            var grid = UI<TimelineGrid>("Grid", canvas.transform);
            var rect = (RectTransform)grid.transform;
            rect.pivot = new Vector2(0f, 0.5f);
            // The fixed 1000 by 100 size gives the grid a width onto which it maps times. Frame(0,
            // 10, 0) later spreads ten seconds across that width.
            rect.sizeDelta = new Vector2(1000f, 100f);
            grid.LineManager = UI<GridLineManager>("Lines", grid.transform);
            grid.LineManager.Template = UI<GridLine>("Line", grid.LineManager.transform, l => l.Image = l.gameObject.AddComponent<Image>());
            grid.TextManager = UI<GridTextManager>("Texts", grid.transform);
            grid.TextManager.Template = UI<GridTimeText>("Text", grid.TextManager.transform, t => t.gameObject.AddComponent<TextMeshProUGUI>());

            // SetField writes the service's "Image" field through reflection, searching base
            // types, and throws MissingFieldException if the name does not exist.
            DragAndDrop = UI<DragAndDropService>("DragIcon", canvas.transform, d => SetField(d, "Image", d.gameObject.AddComponent<Image>()));
            var tracksView = UI<VirtualizingTreeView>("Tracks", canvas.transform, t => t.gameObject.AddComponent<VirtualizingScrollRect>());
            var trackRow = UI<TrackViewItem>("TrackRow", tracksView.transform, r =>
            {
                r.gameObject.AddComponent<ZenAutoInjecter>();
                r.IconImage = r.gameObject.AddComponent<Image>();
                r.DrawerContainer = (RectTransform)r.transform;
            });
            // The row is deactivated and handed to the tree view as its item template, so it
            // serves only as a source for new rows.
            trackRow.gameObject.SetActive(false);
            tracksView.ItemContainerPrefab = trackRow.gameObject;
            var trackList = UI<UITrackList>("TrackRows", canvas.transform, l =>
            {
                l.HierarchyScroll = tracksView.GetComponent<VirtualizingScrollRect>();
                l.ItemContainer = l.transform;
                var row = UI<UITrackItem>("Row", l.transform, r =>
                {
                    r.Graphic = r.gameObject.AddComponent<Image>();
                    // The row's UIClipList is read with GetComponent rather than added, so it is
                    // expected to be on the object already once UITrackItem has been added.
                    var clips = r.GetComponent<UIClipList>();
                    clips.ItemContainer = r.transform;
                    clips.ItemPrefab = UI<UIClipItem>("Clip", r.transform, c => c.Graphic = c.gameObject.AddComponent<Image>());
                });
                l.ItemPrefab = row;
            });
            _drawer = UI<TimelineDrawer>("Drawer", canvas.transform);
            var playback = UI<AnimationUiPlaybackButtons>("Playback", canvas.transform, p =>
            {
                SetField(p, "_playPauseButton", p.gameObject.AddComponent<Button>());
                SetField(p, "_playPauseImage", p.gameObject.AddComponent<Image>());
                SetField(p, "_stopButton", UI<Button>("Stop", p.transform));
                SetField(p, "_loopToggle", UI<Toggle>("Loop", p.transform));
            });

            // The installer's private fields are set by name. A misspelled name fails with
            // MissingFieldException instead of leaving a field null.
            var timeline = root.AddComponent<TimelineInstaller>();
            SetField(timeline, "_drawer", _drawer);
            SetField(timeline, "_grid", grid);
            SetField(timeline, "_timeManager", root.AddComponent<GridTimeManager>());
            SetField(timeline, "_playhead", UI<PlayHead>("PlayHead", canvas.transform, h => h.BodyTransform = (RectTransform)h.transform));
            SetField(timeline, "_playback", playback);
            SetField(timeline, "_trackList", trackList);
            SetField(timeline, "_tracksView", tracksView);
            SetField(timeline, "_trackViewDrawer", UI<ComponentDrawerPool>("TrackDrawers", root.transform));
            SetField(timeline, "_clipViewDrawer", UI<ComponentDrawerPool>("ClipDrawers", root.transform));

            // OpenAnimationScene builds the context from these installers. Its container is the
            // one every test resolves the timeline, selection, undo and analyzer from.
            var context = TimelineTests.OpenAnimationScene(root, player,
                root.AddComponent<EditorServicesInstaller>(), timeline, root.AddComponent<AnimationAnalyzerInstaller>());
            _container = context.Container;
            var dragAndDrop = new GameObject("ClipDragAndDrop");
            dragAndDrop.SetActive(false);
            // The manager is created under an inactive object, so the container injects it before
            // it is enabled.
            _dragAndDrop = (ClipDragAndDropManager)_container.InstantiateComponent(typeof(ClipDragAndDropManager), dragAndDrop);
            dragAndDrop.SetActive(true);
            // One frame lets the newly built UI run its first update before any test acts on it.
            StandInEngine.Step();
        }

        /// <summary>
        /// Uses the same pattern as Create: the object is inactive while set up, then activated.
        /// The object also gets a RectTransform, and a T that is already there is reused instead of
        /// added a second time.
        /// </summary>
        private static T UI<T>(string name, Transform parent, System.Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Adds a ColorTrack aimed at the target to the group, with one clip for each (start,
        /// duration) pair, in the given order.
        /// </summary>
        private static ColorTrack ColorTrackOn(TrackGroup group, XRObject target, params (float start, float duration)[] clips)
        {
            var track = group.Add<ColorTrack>();
            track.Target = target;
            foreach (var (start, duration) in clips)
            {
                track.AddClip(start, duration);
            }

            return track;
        }

        /// <summary>
        /// Only x is set, since the grid converts horizontal positions to times.
        /// </summary>
        private static PointerEventData PointerAt(float x) => new PointerEventData(null) { position = new Vector2(x, 0f) };

        [Fact]
        public void OpeningAnAnimationDrawsItsGroupsAndTracksOncePerNode()
        {
            var animation = XRAnimation.Create("Door");
            var group = animation.Add<TrackGroup>();
            var track = ColorTrackOn(group, XRNode.New<XRObject>("Cube"), (0f, 1f));

            // BuildAndInit makes the drawable tree for the animation, and the step lets the tree
            // view create its rows.
            _drawer.OpenTimeline(animation.BuildAndInit<TrackGroupDrawable>());
            StandInEngine.Step();

            var timeline = _drawer.Timeline;
            Assert.Equal(animation, timeline.DataItem);
            var groupDrawable = Assert.IsAssignableFrom<IGroupDrawable>(Assert.Single(timeline.GetChildTracks()));
            var trackDrawable = Assert.Single(groupDrawable.GetChildTracks());
            Assert.IsType<ActionTrackDrawable>(trackDrawable);
            // Asking for the child tracks again returns the same drawable, so drawables are built
            // once per node and not on each query.
            Assert.Same(trackDrawable, groupDrawable.GetChildTracks().Single());
            // The tree view finds that same drawable from the track it stands for.
            Assert.Same(trackDrawable, _container.Resolve<VirtualizingTreeView>().FindDrawable(track));
            Assert.Equal(track.Clips[0], Assert.Single(trackDrawable.GetClips()).DataItem);
        }

        [Fact]
        public void DraggingAClipSnapsItToTheGridAndUndoPutsItBack()
        {
            var animation = XRAnimation.Create("Door");
            var clip = ColorTrackOn(animation, XRNode.New<XRObject>("Cube"), (1f, 1f)).Clips[0];
            _drawer.OpenTimeline(animation.BuildAndInit<TrackGroupDrawable>());
            var grid = _container.Resolve<ITimelineGrid>();
            grid.Frame(0f, 10f, 0f);
            // A drag moves the selected clips, so the clip is selected before the drag starts.
            _container.Resolve<ITimelineSelection>().Add(clip);

            // The clip is grabbed at 1.5 and released at 2.62. The raw offset of 1.12 would give a
            // start of 2.12 and an end of 3.12, so snapping must move it off 2.12.
            _dragAndDrop.OnBeginClipDrag(PointerAt(grid.GetXPositionAtTime(1.5f)));
            _dragAndDrop.OnDrag(PointerAt(grid.GetXPositionAtTime(2.62f)));
            _dragAndDrop.OnEndDrag(PointerAt(grid.GetXPositionAtTime(2.62f)));

            var gap = grid.TimeGap;
            Assert.NotEqual(2.12f, clip.Start, 3);
            // Repeat(end + gap/2, gap) - gap/2 is the signed distance from the end to the nearest
            // multiple of gap. For gap 0.5 and end 3.12 it is 0.12; after snapping it must be 0.
            Assert.Equal(0f, Mathf.Repeat(clip.GetEndTime() + gap / 2f, gap) - gap / 2f, 3);
            // Snapping shifts the clip without resizing it, so the duration stays 1.
            Assert.Equal(1f, clip.Duration, 3);

            _container.Resolve<IUndoManager>().TryUndo();
            // One undo returns the clip to its start of 1.
            Assert.Equal(1f, clip.Start, 3);
        }

        [Fact]
        public void AClipIsNotLetOverlapAnotherOnItsTrack()
        {
            var animation = XRAnimation.Create("Door");
            var track = ColorTrackOn(animation, XRNode.New<XRObject>("Cube"), (0f, 1f));
            var clip = track.Clips[0];
            // The existing clip covers 0 to 1. A clip from 0.5 to 1.5 overlaps it, while one from
            // 1 to 2 only touches its end and is valid.
            Assert.False(track.ValidateClip(track.CreateClip(0.5f, 1f)));
            Assert.True(track.ValidateClip(track.CreateClip(1f, 1f)));

            var drawable = animation.BuildAndInit<TrackGroupDrawable>().GetChildTracks().Single();
            var undo = _container.Resolve<IUndoManager>();
            // Asked for a clip at 0.5, AddDefaultClip moves it to 1, the first start that does not
            // overlap, and records the addition on the undo manager.
            var added = ActionTrackUIHelpers.AddDefaultClip(_container.Resolve<UITrackList>(), drawable, 0.5f, undo);

            Assert.Equal(1f, added.Start, 3);
            // The new clip comes after the existing one in the track's list, and one undo removes
            // it.
            Assert.Equal(new[] { clip, added }, track.Clips);
            undo.TryUndo();
            Assert.Equal(new[] { clip }, track.Clips);
        }

        [Fact]
        public void APreExtrapolationErrorIsFoundAndFixed()
        {
            var animation = XRAnimation.Create("Door");
            var cube = XRNode.New<XRObject>("Cube");
            var first = (ColorClip)ColorTrackOn(animation, cube, (0f, 1f)).Clips[0];
            var second = (ColorClip)ColorTrackOn(animation, cube, (2f, 1f)).Clips[0];
            first.SetPreExtrapolationEnabled(false);
            // The earlier clip has pre-extrapolation off and the later one has it on. The analyzer
            // flags two errors for this arrangement.
            second.SetPreExtrapolationEnabled(true);
            var analyzer = _container.Resolve<AnimationAnalyzer>();

            Assert.False(analyzer.Analyze(animation, out var errors));
            Assert.Equal(2, errors.Count);

            // FixAllErrors reverses both settings: the earlier clip gains pre-extrapolation and
            // the later one loses it, after which the analysis finds no errors.
            analyzer.FixAllErrors(animation);

            Assert.True(first.HasPreExtrapolation);
            Assert.False(second.HasPreExtrapolation);
            Assert.True(analyzer.Analyze(animation, out errors));
            Assert.Empty(errors);
        }
    }
}

namespace ELNERA.Tests
{
    /// <summary>
    /// The animations view of the editor as the Lobby scene holds it (its own context with the
    /// TimelineInstaller and AnimationViewInstaller): an animation created and given a track from a
    /// template, a clip duplicated with Ctrl+D, both undone with Ctrl+Z.
    /// </summary>
    public class AnimationsViewTests : EditorSceneTest
    {
        /// <summary>
        /// Holds the modifier before the key and releases it after, with a frame for each, so the
        /// hotkey manager sees the chord pressed in one frame and released in the next.
        /// </summary>
        private static void Press(KeyCode key, KeyCode modifier)
        {
            StandInInput.SetKey(modifier, true);
            StandInInput.SetKey(key, true);
            StandInEngine.Step();
            StandInInput.SetKey(key, false);
            StandInInput.SetKey(modifier, false);
            StandInEngine.Step();
        }

        /// <summary>
        /// Reads a non-public field declared on the target's own type only, without the base-type
        /// search SetField does. A wrong name makes GetField return null, and GetValue then throws
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

        [Fact]
        public void AnAnimationGetsATrackFromATemplateAndADuplicatedClipAndUndoTakesThemBack()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            var ui = timeline.Resolve<AnimationUIManager>();

            // CreateAnimation adds an animation to the active scene. The following frame lets the
            // drawer open it, which the next assertion checks.
            ui.CreateAnimation();
            StandInEngine.Step();
            var animation = ActiveScene.GetComponentInChildren<XRAnimation>();
            Assert.Equal(animation, timeline.Resolve<ITimelineDrawer>().Timeline.DataItem);

            // The template's target window opens on the selected object; confirming it adds the track.
            var track = AddColorTrack(timeline, cube);
            Assert.Equal(track, Assert.Single(animation.Children));
            Assert.Equal(cube, track.Target);
            var clip = Assert.Single(track.Clips);

            var selection = timeline.Resolve<ITimelineSelection>();
            // Modify with SelectionType.CLIP records the selection change as an undo step of its
            // own. That is why one extra Ctrl+Z is needed further down.
            selection.Modify(SelectionType.CLIP, () => selection.Add(clip));
            // This event is sent before the key presses in these tests, so hotkeys such as Ctrl+D
            // apply to the animations view.
            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(AnimationsView.ID));
            Press(KeyCode.D, KeyCode.LeftControl);
            Assert.Equal(2, track.Clips.Count);
            // The duplicate is placed directly after the original, starting at the original's end
            // time.
            Assert.Equal(clip.GetEndTime(), track.Clips[1].Start, 3);

            Press(KeyCode.Z, KeyCode.LeftControl);
            Assert.Single(track.Clips);
            Press(KeyCode.Z, KeyCode.LeftControl); // the clip's selection
            // The third undo takes back the track that was added from the template, leaving the
            // animation with no children.
            Press(KeyCode.Z, KeyCode.LeftControl);
            Assert.Empty(animation.Children);
        }

        /// <summary>Adds a colour track for the target through its template and the target window.</summary>
        private ColorTrack AddColorTrack(DiContainer timeline, XRObject target)
        {
            // Selecting the target first makes the target window open on it. The template is then
            // found by its Name, which equals the track class name.
            Select(Selection, target.transform);
            timeline.Resolve<AnimationUIManager>().AddNewTrack(timeline.Resolve<System.Collections.Generic.List<ITrackTemplate>>().First(t => t.Name == nameof(ColorTrack)));
            Field<Button>(Container.Resolve<SelectTargetWindow>(), "_confirmButton").onClick.Invoke();
            StandInEngine.Step();
            // Adding the track selects it, so it is the first entry of the timeline selection.
            return (ColorTrack)timeline.Resolve<ITimelineSelection>()[0];
        }

        [Fact]
        public void ATrackGroupedWithCtrlGAndSavedAsAPresetIsAppliedToAnotherObject()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            var sphere = AddObject<XRObject>("Sphere");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            var ui = timeline.Resolve<AnimationUIManager>();
            ui.CreateAnimation();
            StandInEngine.Step();
            var animation = ActiveScene.GetComponentInChildren<XRAnimation>();
            var track = AddColorTrack(timeline, cube);

            // The new track is selected; Ctrl+G puts it in a new group, which is then selected.
            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(AnimationsView.ID));
            // Ctrl+G wraps the selected track in a new group, which must become the only child of
            // the animation and the track's parent.
            Press(KeyCode.G, KeyCode.LeftControl);
            var group = Assert.IsType<TrackGroup>(Assert.Single(animation.Children));
            Assert.Equal(group, track.GetParent());

            // SaveTemplate stores the selected group as a preset whose id is the group's name.
            ui.SaveTemplate();
            var presets = timeline.Resolve<IGroupPresetSelector>();
            var preset = Assert.Single(presets.GetCollection().GroupPreset);
            Assert.Equal(group.name, preset.Id);

            // Browsing the presets and picking one applies it to the selected object.
            Select(Selection, sphere.transform);
            ui.LoadGroup();
            // LoadGroup opens the preset browser. Each item is named after its preset id, which is
            // how the test finds the right one.
            var item = ((Component)presets).GetComponentInChildren<GroupPresetItem>();
            Assert.Equal(preset.Id, item.name);
            Field<Button>(item, "_selectButton").onClick.Invoke();
            // Picking a preset opens the target window, and confirming it applies the preset to
            // the selected sphere.
            Field<Button>(Container.Resolve<SelectTargetWindow>(), "_confirmButton").onClick.Invoke();
            StandInEngine.Step();

            // A copy of the group, its track on the sphere, goes into the selected group.
            var copy = Assert.IsType<TrackGroup>(Assert.Single(group.Children, c => c != track));
            Assert.NotEqual(group, copy);
            Assert.Equal(sphere, copy.GetComponentInChildren<ColorTrack>().Target);
            Assert.Equal(cube, track.Target);

            // Removing the preset deletes it; undo brings it back.
            ui.LoadGroup();
            // The remove button deletes the preset from the collection, and one undo restores it.
            Field<Button>(((Component)presets).GetComponentInChildren<GroupPresetItem>(), "_removeButton").onClick.Invoke();
            Assert.Empty(presets.GetCollection().GroupPreset);
            Undo.TryUndo();
            Assert.Equal(preset.Id, Assert.Single(presets.GetCollection().GroupPreset).Id);

            // After a restart, a preset removed before it was loaded comes back with its file.
            OpenEditor();
            CreateProject("Plant");
            View<AnimationsView>().Show();
            StandInEngine.Step();
            presets = Timeline.Resolve<IGroupPresetSelector>();
            Timeline.Resolve<AnimationUIManager>().LoadGroup();
            Field<Button>(((Component)presets).GetComponentInChildren<GroupPresetItem>(), "_removeButton").onClick.Invoke();
            // Removing a preset in the new session and undoing it must leave its .preset file in
            // the GroupPreset folder.
            Undo.TryUndo();
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(ELNERA.BaseUnity.FileUtils.GetLocalFolder("GroupPreset"), preset.Id + ".preset")));
        }

        [Fact]
        public void ATracksTargetIsChosenInItsRowAndUndoPutsTheFormerBack()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            var sphere = AddObject<XRObject>("Sphere");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            timeline.Resolve<AnimationUIManager>().CreateAnimation();
            StandInEngine.Step();
            var track = AddColorTrack(timeline, cube);
            StandInEngine.Step();

            // The row's drawer opens the target window on the track's target type; a double click picks.
            var row = View<AnimationsView>().GetComponentsInChildren<ActionTrackDrawer>().Single(d => d.Target == track);
            Assert.Equal(cube, row.Input.Value);
            row.Input.ChooseButton.onClick.Invoke();
            var window = Container.Resolve<SelectTargetWindow>();
            // A double click in the target window picks the sphere at once, without the confirm
            // button.
            window.Targets.Single(item => item.Data == sphere).OnPointerClick(new PointerEventData(null) { clickCount = 2 });

            Assert.Equal(sphere, track.Target);
            Assert.Equal(sphere, row.Input.Value);
            Undo.TryUndo();
            Assert.Equal(cube, track.Target);
        }

        [Fact]
        public void RecordingIntoAnAudioTrackWithoutAMicrophoneEndsWithNothingRecorded()
        {
            OpenEditor();
            CreateProject("Plant");
            var speaker = AddObject<XRObject>("Speaker");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            var ui = timeline.Resolve<AnimationUIManager>();
            ui.CreateAnimation();
            StandInEngine.Step();
            // The track is created straight from a GenericTrackTemplate on the speaker's
            // AxisTransform, so no target window is involved. DataItem of the returned drawable is
            // the track itself.
            var track = (AudioTrack)ui.AddNewTrack(new GenericTrackTemplate<AudioTrack, AxisTransform>("Track").CreateTrack(speaker.GetComponent<AxisTransform>())).DataItem;
            StandInEngine.Step();

            // The record button shows while the track alone is selected.
            var row = View<AnimationsView>().GetComponentsInChildren<AudioTrackDrawer>().Single(d => d.Target == track);
            Assert.True(row.RecordButton.gameObject.activeSelf);
            // The clip count before recording, so the test can check afterwards that no clip was
            // added.
            var clips = track.Clips.Count;
            ExecuteEvents.Execute(row.RecordButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
            Assert.True(View<AnimationsView>().IsRecording);
            // The second click stops the recording. With no microphone, the stop logs "There is
            // nothing being recorded now", which the test accepts as long as no
            // NullReferenceException occurs and no clip gains audio.
            ExecuteEvents.Execute(row.RecordButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

            Assert.False(View<AnimationsView>().IsRecording);
            Assert.Contains("There is nothing being recorded now", Errors);
            Assert.DoesNotContain(Errors, e => e.StartsWith("NullReferenceException"));
            Assert.Equal(clips, track.Clips.Count);
            Assert.All(track.Clips, c => Assert.Null(((AudioTrackClip)c).Audio));
        }

        [Fact]
        public void RecordingATransformTrackWritesTheObjectsMoveIntoTheKeyAtThePlayHead()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            var axis = cube.gameObject.AddComponent<AxisTransform>();
            View<AnimationsView>().Show();
            var timeline = Timeline;
            var ui = timeline.Resolve<AnimationUIManager>();
            ui.CreateAnimation();
            StandInEngine.Step();
            Select(Selection, cube.transform);
            ui.AddNewTrack(timeline.Resolve<System.Collections.Generic.List<ITrackTemplate>>().OfType<TransformTrackTemplate>().Single());
            Field<Button>(Container.Resolve<SelectTargetWindow>(), "_confirmButton").onClick.Invoke();
            StandInEngine.Step();
            var track = (TransformTrack)timeline.Resolve<ITimelineSelection>()[0];
            var row = View<AnimationsView>().GetComponentsInChildren<TransformTrackDrawer>().Single(d => d.Target == track);

            ExecuteEvents.Execute(row.RecordButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
            Assert.True(View<AnimationsView>().IsRecording);
            // The cube is moved while recording. Two frames pass so the change is taken before the
            // recording stops.
            axis.LocalPosition = new Vector3(1, 2, 3);
            StandInEngine.Step();
            StandInEngine.Step();
            ExecuteEvents.Execute(row.RecordButton.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

            Assert.False(View<AnimationsView>().IsRecording);
            var key = ((TransformClip)track.Clips[0]).Keys.First();
            // The playhead is at the start, so the recorded key sits at normalized time 0 and
            // holds the new position.
            Assert.Equal(0f, key.NormalizedTime);
            Assert.Equal(new Vector3(1, 2, 3), key.Data.Position);
            StandInEngine.Step();
            // A frame passes before the undo. The undo must then return the key's position to
            // zero.
            Undo.TryUndo();
            Assert.Equal(Vector3.zero, key.Data.Position);
        }

        [Fact]
        public void F2RenamesTheSelectedGroupInItsRowAndUndoTakesTheNameBack()
        {
            OpenEditor();
            CreateProject("Plant");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            timeline.Resolve<AnimationUIManager>().CreateAnimation();
            StandInEngine.Step();
            var animation = ActiveScene.GetComponentInChildren<XRAnimation>();
            var selection = timeline.Resolve<ITimelineSelection>();
            // The animation itself is selected as a track-level node, so F2 renames the
            // animation's group row.
            selection.Modify(SelectionType.TRACK, () => selection.Add(animation));

            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(AnimationsView.ID));
            Press(KeyCode.F2, KeyCode.None);
            var name = View<AnimationsView>().GetComponentsInChildren<TrackGroupDrawer>().Single(d => d.Target == animation).NameText;
            Assert.True(name.IsBeenEdited);
            name.EditInput.Input.text = "Door opens";
            // Setting the text alone does not rename anything; the rename happens when onEndEdit
            // fires.
            name.EditInput.Input.onEndEdit.Invoke("Door opens");

            Assert.Equal("Door opens", animation.name);
            Undo.TryUndo();
            // "New Animation" is the name CreateAnimation gave the animation, which the undo
            // restores.
            Assert.Equal("New Animation", animation.name);
        }

        [Fact]
        public void SpacePlaysTheOpenAnimationAndPausesIt()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            timeline.Resolve<AnimationUIManager>().CreateAnimation();
            StandInEngine.Step();
            AddColorTrack(timeline, cube);
            var player = timeline.Resolve<IAnimationPlayer>();

            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(AnimationsView.ID));
            // Each press of Space toggles playback of the open animation: the first starts it and
            // the second pauses it.
            Press(KeyCode.Space, KeyCode.None);
            Assert.True(player.IsPlaying);
            Press(KeyCode.Space, KeyCode.None);
            Assert.False(player.IsPlaying);
        }

        [Fact]
        public void OpenInTheHierarchysMenuShowsTheAnimationInItsView()
        {
            OpenEditor();
            CreateProject("Plant");
            var animation = XRAnimation.Create("Door");
            SceneManager.AddObject(animation);
            Select(Selection, animation.transform);

            var menu = View<HierarchyView>().GetComponentInChildren<Battlehub.UIControls.MenuControl.Menu>();
            menu.Open();
            // The hierarchy's context menu must have an "Open" entry for the selected animation.
            // Two frames let the view switch and the drawer open it.
            Assert.True(menu.Click("Open"));
            StandInEngine.Step();
            StandInEngine.Step();

            Assert.True(View<AnimationsView>().IsVisible);
            var timeline = Timeline;
            Assert.Equal(animation, timeline.Resolve<ITimelineDrawer>().Timeline.DataItem);
        }

        [Fact]
        public void AStepsAnimationIsEditedInTheAnimationsViewAndCompletingItReturnsToTheProcedure()
        {
            OpenEditor();
            CreateProject("Plant");
            var open = XRAnimation.Create("Open");
            SceneManager.AddObject(open);
            var procedures = View<ProceduresView>();
            procedures.Show();
            // Dropping the animation on the procedures view creates a task whose first step refers
            // to it.
            procedures.GetComponentInChildren<ProcedureDropHandler>().OnDrop(Vector2.zero, new[] { open.transform });
            StandInEngine.Step();
            var container = procedures.GetComponent<GameObjectContext>().Container;
            var step = container.Resolve<ProceduresUIManager>().Procedure.Tasks[0].Steps[0];
            var selection = container.Resolve<ITimelineSelection>();
            // Clearing and adding inside one Modify makes a single selection change, leaving the
            // step as the only selected node so its edit button appears.
            selection.Modify(SelectionType.TRACK, () => { selection.Clear(); selection.Add(step); });
            StandInEngine.Step();

            var row = procedures.GetComponentsInChildren<StepTrackDrawer>().Single(d => d.Target == step);
            var edit = Field<Button>(row, "_editButton");
            Assert.True(edit.gameObject.activeSelf);
            edit.onClick.Invoke();
            StandInEngine.Step();
            StandInEngine.Step();
            var animations = View<AnimationsView>();
            Assert.True(animations.IsVisible && animations.IsEditing);
            // The animations view's own context opens the step's animation for editing.
            Assert.Equal(open, animations.GetComponent<GameObjectContext>().Container.Resolve<ITimelineDrawer>().Timeline.DataItem);

            // The complete button ends editing and returns to the procedures tab.
            Field<Button>(animations, "_completeButton").onClick.Invoke();
            StandInEngine.Step();
            Assert.False(animations.IsEditing);
            Assert.True(procedures.Tab.IsSelected);
        }

        /// <summary>
        /// Sends a left-button press and release to the clip item. Whether the click adds to the
        /// selection depends on whether Ctrl is held at the time.
        /// </summary>
        private static void Click(UIClipItem clip)
        {
            var pointer = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(clip.gameObject, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(clip.gameObject, pointer, ExecuteEvents.pointerUpHandler);
        }

        [Fact]
        public void ClipsClickedWithCtrlAreSelectedTogetherAndDeleteRemovesThemUntilUndone()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            timeline.Resolve<AnimationUIManager>().CreateAnimation();
            StandInEngine.Step();
            var track = AddColorTrack(timeline, cube);
            // A second default clip at 2 seconds sits after the clip the template added, which is
            // recorded on the same undo manager.
            ActionTrackUIHelpers.AddDefaultClip(timeline.Resolve<UITrackList>(), timeline.Resolve<Battlehub.UIControls.VirtualizingTreeView>().FindDrawable(track), 2f, Undo);
            StandInEngine.Step();
            var first = track.Clips[0];
            var second = track.Clips[1];
            // Finds the row item for a clip among the UIClipItems of the view, by the clip it
            // stands for.
            UIClipItem Item(TimelineClip clip) => View<AnimationsView>().GetComponentsInChildren<UIClipItem>().Single(i => i.Item == clip);

            Click(Item(first));
            // Ctrl is held and a frame passes before the second click, so the click reads it as a
            // modifier and adds to the selection.
            StandInInput.SetKey(KeyCode.LeftControl, true);
            StandInEngine.Step();
            Click(Item(second));
            StandInInput.SetKey(KeyCode.LeftControl, false);
            StandInEngine.Step();
            var selection = timeline.Resolve<ITimelineSelection>();
            // Both clips are selected, in the order they were clicked.
            Assert.Equal(new TimelineNode[] { first, second }, selection.Selected);

            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(AnimationsView.ID));
            Press(KeyCode.Delete, KeyCode.None);
            Assert.Empty(track.Clips);
            Press(KeyCode.Z, KeyCode.LeftControl);
            // Delete removes every selected clip, and one Ctrl+Z brings back both in their former
            // order, so the deletion is a single undo step.
            Assert.Equal(new[] { first, second }, track.Clips);
        }

        [Fact]
        public void TheEditMenuCopiesAndPastesATrackAndGivesThePasteTheSelectedObjectUntilUndone()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            var sphere = AddObject<XRObject>("Sphere");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            timeline.Resolve<AnimationUIManager>().CreateAnimation();
            StandInEngine.Step();
            var animation = ActiveScene.GetComponentInChildren<XRAnimation>();
            var track = AddColorTrack(timeline, cube);
            // Target is the menu that the edit options fill.
            var menu = View<AnimationsView>().GetComponentInChildren<AnimationContextMenuEditOptions>().Target;

            menu.Open();
            // Copy and Paste act on the selected track. Paste adds a second ColorTrack with the
            // same target and the same number of clips.
            Assert.True(menu.Click("Copy"));
            menu.Open();
            Assert.True(menu.Click("Paste"));
            var paste = (ColorTrack)animation.Children.Single(c => c != track);
            Assert.Equal(cube, paste.Target);
            Assert.Equal(track.Clips.Count, paste.Clips.Count);

            Select(Selection, sphere.transform);
            menu.Open();
            // Target/UseSelected changes the pasted track's target to the selected sphere, and one
            // undo restores the cube.
            Assert.True(menu.Click("Target/UseSelected"));
            Assert.Equal(sphere, paste.Target);
            Undo.TryUndo();
            Assert.Equal(cube, paste.Target);
        }

        [Fact]
        public void APresetSavedUnderANameInUseGetsANumberAndTheSearchFindsIt()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            View<AnimationsView>().Show();
            var timeline = Timeline;
            var ui = timeline.Resolve<AnimationUIManager>();
            ui.CreateAnimation();
            StandInEngine.Step();
            AddColorTrack(timeline, cube);
            Container.Resolve<IEventSystem>().Invoke(new EditorViewClicked(AnimationsView.ID));
            Press(KeyCode.G, KeyCode.LeftControl);

            ui.SaveTemplate();
            // The second save reuses the group name "New group", so its id gets the suffix " (1)".
            ui.SaveTemplate();
            var presets = timeline.Resolve<IGroupPresetSelector>();
            Assert.Equal(new[] { "New group", "New group (1)" }, presets.GetCollection().GroupPreset.Select(p => p.Id));

            ui.LoadGroup();
            // Setting the search box's text filters the list at once, leaving only the item whose
            // name contains "(1)".
            Field<TMPro.TMP_InputField>(presets, "_searchBox").text = "(1)";
            var shown = ((Component)presets).GetComponentsInChildren<GroupPresetItem>().Select(i => i.name);
            Assert.Equal(new[] { "New group (1)" }, shown);
        }

        [Fact]
        public void AnObjectDroppedOnTheTimelineGetsATrackOfTheTemplatePickedInTheDropMenu()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            var view = View<AnimationsView>();
            view.Show();

            // With no animation open, the drop creates one; the menu lists the templates the object takes.
            view.GetComponentInChildren<AnimationDropHandler>().OnDrop(Vector2.zero, new[] { cube.transform });
            var menu = view.GetComponentInChildren<TimelineDropMenuBuilder>().Target;
            Assert.True(menu.IsOpened);
            // TransformTrack is expected to be absent from this cube's menu, while ColorTrack is
            // offered and picking it adds the track.
            Assert.DoesNotContain(menu.Items, i => i.Path == "Track/" + nameof(TransformTrack));
            Assert.True(menu.Click("Track/" + nameof(ColorTrack)));

            var animation = ActiveScene.GetComponentInChildren<XRAnimation>();
            Assert.Equal(cube, Assert.IsType<ColorTrack>(Assert.Single(animation.Children)).Target);
        }

        [Fact]
        public void AnimationsDroppedOnTheProceduresViewBecomeTheStepsOfANewTask()
        {
            OpenEditor();
            CreateProject("Plant");
            var open = XRAnimation.Create("Open");
            var close = XRAnimation.Create("Close");
            SceneManager.AddObject(open);
            SceneManager.AddObject(close);
            var view = View<ProceduresView>();
            view.Show();
            var drop = view.GetComponentInChildren<ProcedureDropHandler>();
            var dropped = new[] { open.transform, close.transform };

            // CanDrop accepts the transforms of animations. The drop then makes one task with a
            // step for each, in drop order.
            Assert.True(drop.CanDrop(dropped));
            drop.OnDrop(Vector2.zero, dropped);
            StandInEngine.Step();

            var procedure = view.GetComponent<GameObjectContext>().Container.Resolve<ProceduresUIManager>().Procedure;
            var task = Assert.Single(procedure.Tasks);
            Assert.Equal(new[] { open, close }, task.Steps.Select(step => step.Target));
            Undo.TryUndo();
            // A single undo removes the whole task created by the drop.
            Assert.Empty(procedure.Tasks);
        }
    }
}
