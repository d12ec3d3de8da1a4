/*
 * Drives the animations view by sending pointer events straight to its UI components, then checks
 * the timeline selection, clip timing and the undo stack. Most tests start from
 * OpenAnimationWithColorTrack: a cube with one colour track, the track left selected. They then
 * act through Click and Drag, which send press or drag events to one component and step the engine
 * so the view can react. Shift is set on StandInInput before a click and released after it, so it
 * never carries into the next action. AtTime turns a grid time into a screen x, so drags can be
 * aimed at times rather than pixels.
 */
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace ELNERA.Tests
{
    /// <summary>
    /// Selecting, resizing, adding and inverting in the animations view of the editor:
    /// clips, tracks and keys chosen with Shift and by rectangle, keys dragged, a clip resized by its
    /// edge with grid snap, a clip added by right click, the edit menu's invert, each with undo.
    /// </summary>
    public class TimelineSelectionTests : EditorSceneTest
    {
        /// <summary>
        /// Resolved from the timeline's container on every access rather than stored in a field.
        /// </summary>
        private ITimelineSelection TimelineSelection => Timeline.Resolve<ITimelineSelection>();

        /// <summary>A new animation with a colour track on a cube (its template's one clip at 0).</summary>
        private ColorTrack OpenAnimationWithColorTrack()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            View<AnimationsView>().Show();
            // A step follows the new animation, so the view has run a frame before the cube is
            // selected and the track is added.
            Timeline.Resolve<AnimationUIManager>().CreateAnimation();
            StandInEngine.Step();
            Select(Selection, cube.transform);
            // The template is found by name in the container's template list. The add then waits
            // in SelectTargetWindow, whose non-public _confirmButton is reached by reflection and
            // clicked to accept the selected cube.
            Timeline.Resolve<AnimationUIManager>().AddNewTrack(Timeline.Resolve<System.Collections.Generic.List<ITrackTemplate>>().First(t => t.Name == nameof(ColorTrack)));
            ((Button)typeof(SelectTargetWindow).GetField("_confirmButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(Container.Resolve<SelectTargetWindow>())).onClick.Invoke();
            StandInEngine.Step();
            // The new track is expected to be the selection's first entry; the cast throws if it
            // is not a ColorTrack.
            return (ColorTrack)TimelineSelection[0];
        }

        /// <summary>
        /// FindDrawable maps the track to its row in the tree; passing Undo records the add, so
        /// TryUndo can take the clip away again.
        /// </summary>
        private TimelineClip AddClip(ActionTrack track, float start) =>
            ActionTrackUIHelpers.AddDefaultClip(Timeline.Resolve<UITrackList>(), Timeline.Resolve<VirtualizingTreeView>().FindDrawable(track), start, Undo);

        /// <summary>
        /// Single throws when no component, or more than one, matches under the view, so an
        /// ambiguous lookup fails the test at once.
        /// </summary>
        private T Item<T>(System.Func<T, bool> match) where T : Component =>
            View<AnimationsView>().GetComponentsInChildren<T>().Single(match);

        /// <summary>
        /// Defaults to a left-button event at the screen origin.
        /// </summary>
        private static PointerEventData Pointer(Vector2 position = default, PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
            new PointerEventData(null) { button = button, position = position };

        /// <summary>The screen point at a time of the timeline's grid.</summary>
        private Vector2 AtTime(float time)
        {
            var grid = Timeline.Resolve<ITimelineGrid>();
            var zero = grid.GetTimeInScreenPosition(Vector2.zero, false);
            // Samples the grid at x 0 and x 100 to get the seconds per 100 pixels, then inverts
            // that linear map. Example: if x 0 is time 1 and x 100 is time 1.5, time 2 gives (2 -
            // 1) / 0.5 * 100 = 200 pixels.
            var perPixel = grid.GetTimeInScreenPosition(new Vector2(100f, 0f), false) - zero;
            return new Vector2((time - zero) / perPixel * 100f, 0f);
        }

        private static void Click(Component target, bool shift = false)
        {
            // Shift is held through a step so the input reads it before the press, and it is
            // released with another step so the next action is unshifted.
            StandInInput.SetKey(KeyCode.LeftShift, shift);
            StandInEngine.Step();
            var pointer = Pointer();
            ExecuteEvents.Execute(target.gameObject, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target.gameObject, pointer, ExecuteEvents.pointerUpHandler);
            StandInInput.SetKey(KeyCode.LeftShift, false);
            StandInEngine.Step();
        }

        /// <summary>
        /// Sends the whole drag to one object: press and begin at from, drag and end at to. The
        /// mouse is moved before the end event, so a handler that reads the input's mouse position
        /// instead of the event's also sees the end point.
        /// </summary>
        private static void Drag(Component target, Vector2 from, Vector2 to)
        {
            ExecuteEvents.Execute(target.gameObject, Pointer(from), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target.gameObject, Pointer(from), ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(target.gameObject, Pointer(to), ExecuteEvents.dragHandler);
            StandInInput.MoveMouse(to);
            ExecuteEvents.Execute(target.gameObject, Pointer(to), ExecuteEvents.endDragHandler);
            StandInEngine.Step();
        }

        [Fact]
        public void ShiftSelectsTheClipsBetweenTwoAndARectangleSelectsTheClipsItCovers()
        {
            var track = OpenAnimationWithColorTrack();
            // Together with the template's clip at 0, these give three clips, at 0, 2 and 4.
            AddClip(track, 2f);
            AddClip(track, 4f);
            StandInEngine.Step();
            var clips = track.Clips.ToArray();
            UIClipItem ClipItem(TimelineClip clip) => Item<UIClipItem>(i => i.Item == clip);

            Click(ClipItem(clips[0]));
            // The shift-click on the third clip also takes in the middle clip, which was never
            // clicked.
            Click(ClipItem(clips[2]), shift: true);
            // Selection order is not part of the check, so the selection is sorted by start first.
            Assert.Equal(clips, TimelineSelection.Selected.OrderBy(c => ((TimelineClip)c).Start));

            // A rectangle from the second clip's middle to the third's selects those two alone.
            var grid = Timeline.Resolve<ITimelineGrid>();
            var rect = View<AnimationsView>().GetComponentInChildren<ClipSelection>();
            var screen = RectTransformUtility.WorldToScreenPoint(null, ClipItem(clips[1]).transform.position);
            // Starts at the middle clip's pivot on screen and runs three seconds' worth of grid
            // pixels right and one pixel down, reaching into the clip at 4.
            Drag(rect, screen, screen + new Vector2(grid.GetXPositionAtTime(3f) - grid.GetXPositionAtTime(0f), -1f));
            // Compared without sorting, so the rectangle's result must also come in clip order.
            Assert.Equal(new[] { clips[1], clips[2] }, TimelineSelection.Selected);
        }

        [Fact]
        public void ShiftSelectsTheTracksBetweenTwoRowsOfTheTree()
        {
            var first = OpenAnimationWithColorTrack();
            var template = Timeline.Resolve<System.Collections.Generic.List<ITrackTemplate>>().First(t => t.Name == nameof(ColorTrack));
            var ui = Timeline.Resolve<AnimationUIManager>();
            // Two more colour tracks on the same target give three rows; DataItem takes the node
            // out of the drawable that AddNewTrack returns.
            var tracks = new TimelineNode[] { first, ui.AddNewTrack(template.CreateTrack(first.Target)).DataItem, ui.AddNewTrack(template.CreateTrack(first.Target)).DataItem };
            StandInEngine.Step();
            TrackViewItem Row(TimelineNode track) => Item<TrackViewItem>(r => ((ITrackDrawable)r.Item).DataItem == track);

            // Rows take a single pointerClick instead of the press and release used by Click; the
            // first click is unshifted and the second is shifted.
            ExecuteEvents.Execute(Row(tracks[0]).gameObject, Pointer(), ExecuteEvents.pointerClickHandler);
            StandInInput.SetKey(KeyCode.LeftShift, true);
            StandInEngine.Step();
            ExecuteEvents.Execute(Row(tracks[2]).gameObject, Pointer(), ExecuteEvents.pointerClickHandler);
            StandInInput.SetKey(KeyCode.LeftShift, false);

            // Shift in the tree switches the selection type to TRACK and includes the middle row.
            Assert.Equal(SelectionType.TRACK, TimelineSelection.Type);
            Assert.Equal(tracks, TimelineSelection.Selected);
        }

        [Fact]
        public void ShiftSelectsTheKeysBetweenTwoAndADraggedKeyMovesUntilUndone()
        {
            OpenEditor();
            CreateProject("Plant");
            var cube = AddObject<XRObject>("Cube");
            View<AnimationsView>().Show();
            var ui = Timeline.Resolve<AnimationUIManager>();
            ui.CreateAnimation();
            StandInEngine.Step();
            // Built straight from its template on a new AxisTransform, without the target window;
            // the clip's two keys plus the one added at 0.5 make the three keys asserted below.
            var track = new TransformTrackTemplate("Track").CreateTrack(cube.gameObject.AddComponent<AxisTransform>());
            var clip = (TransformClip)((TransformTrack)track).Clips[0];
            clip.AddKeyAt(0.5f);
            // Sorting puts the new key between the two end keys, so keys[1] is the middle one.
            clip.SortKeys();
            ui.AddNewTrack(track);
            var keys = clip.Keys.ToArray();
            Assert.Equal(3, keys.Length);
            // The clip is made the only selection, inside Modify with type CLIP, before its key
            // items are looked up.
            TimelineSelection.Modify(SelectionType.CLIP, () => { TimelineSelection.Clear(); TimelineSelection.Add(clip); });
            StandInEngine.Step();
            UIFrameItem Key(TransformFrame key) => Item<UIFrameItem>(i => i.Data == key);

            Click(Key(keys[0]));
            Click(Key(keys[2]), shift: true);
            Assert.Equal(keys, TimelineSelection.Selected);

            // The middle key alone, dragged from its time to a later one.
            Click(Key(keys[1]));
            // Runs from the middle key's place (0.5 of the clip) to 0.75 of the clip, converted to
            // absolute time and then to screen x by AtTime.
            Drag(Key(keys[1]), AtTime(clip.Start + 0.5f * clip.Duration), AtTime(clip.Start + 0.75f * clip.Duration));
            // Two decimals, because the time-to-pixel round trip is not exact.
            Assert.Equal(0.75f, keys[1].NormalizedTime, 2);
            Undo.TryUndo();
            Assert.Equal(0.5f, keys[1].NormalizedTime, 2);
        }

        [Fact]
        public void DraggingAClipsEndEdgeResizesItToTheGridUntilUndone()
        {
            var track = OpenAnimationWithColorTrack();
            var clip = track.Clips[0];
            var start = clip.Start;
            var end = clip.GetEndTime();
            // The edge at the end of the template's clip, found through the clip item it belongs
            // to.
            var edge = Item<UIClipEdge>(e => e.IsEnd && e.GetComponentInParent<UIClipItem>().Item == clip);

            // Asks for 1.37 seconds more, a length that is not expected to fall on the grid.
            Drag(edge, AtTime(end), AtTime(end + 1.37f));

            var gap = Timeline.Resolve<ITimelineGrid>().TimeGap;
            Assert.Equal(start, clip.Start, 3);
            // The end did not stay at the raw target time.
            Assert.NotEqual(end + 1.37f, clip.GetEndTime(), 3);
            // Mathf.Repeat(x + gap / 2, gap) - gap / 2 is the distance from x to the nearest
            // multiple of gap, so zero means snapped. Example: gap 0.5 and end 3.02 give
            // Repeat(3.27, 0.5) - 0.25 = 0.27 - 0.25 = 0.02.
            Assert.Equal(0f, Mathf.Repeat(clip.GetEndTime() + gap / 2f, gap) - gap / 2f, 3);
            Assert.True(clip.GetEndTime() > end);
            Undo.TryUndo();
            Assert.Equal(end, clip.GetEndTime(), 3);
        }

        [Fact]
        public void ARightClickOnATracksRowAddsAClipThereFromTheContextMenuUntilUndone()
        {
            var track = OpenAnimationWithColorTrack();
            var first = track.Clips[0];
            var row = Item<UITrackItem>(r => r.Item == track);

            // A right-button click at the screen x for time 3 opens the context menu; the new clip
            // is expected to start at that time.
            ExecuteEvents.Execute(row.gameObject, Pointer(AtTime(3f), PointerEventData.InputButton.Right), ExecuteEvents.pointerClickHandler);
            Assert.True(ContextMenuPanel.Instance.IsVisible);
            // The menu item is found by its key in the item list and its button clicked.
            ContextMenuPanel.Instance.ItemList.Items["Timeline.AddNewClip"].GetComponent<Button>().onClick.Invoke();
            StandInEngine.Step();

            // Fails unless exactly one clip other than the template's first exists.
            var added = Assert.Single(track.Clips, c => c != first);
            Assert.Equal(3f, added.Start, 3);
            Assert.Contains(View<AnimationsView>().GetComponentsInChildren<UIClipItem>(), i => i.Item == added);
            Undo.TryUndo();
            Assert.Equal(new[] { first }, track.Clips);
        }

        [Fact]
        public void TheEditMenusInvertMirrorsTheSelectedTracksClipsUntilUndone()
        {
            var track = OpenAnimationWithColorTrack();
            var first = track.Clips[0];
            // Starts one second after the first clip ends, so the two clips have a gap between
            // them.
            var second = AddClip(track, first.GetEndTime() + 1f);
            var (firstStart, secondStart) = (first.Start, second.Start);
            // The whole track is selected, as type TRACK, so the edit menu's Invert acts on it.
            TimelineSelection.Modify(SelectionType.TRACK, () => { TimelineSelection.Clear(); TimelineSelection.Add(track); });
            var menu = View<AnimationsView>().GetComponentInChildren<AnimationContextMenuEditOptions>().Target;

            menu.Open();
            Assert.True(menu.Click("Invert"));
            // Invert reverses the clip order, and the second clip takes the first clip's old
            // start.
            Assert.Equal(new[] { second, first }, track.Clips);
            Assert.Equal(firstStart, second.Start, 3);

            // Undo restores both the order and each clip's start.
            Undo.TryUndo();
            Assert.Equal(new[] { first, second }, track.Clips);
            Assert.Equal(firstStart, first.Start, 3);
            Assert.Equal(secondStart, second.Start, 3);
        }
    }
}
