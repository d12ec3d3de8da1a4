/*
 * Provides the shared editing behaviour of a timeline panel: framing the grid on tracks or clips,
 * renaming and deleting the selection, and adding tracks. Subclasses supply timing, rename and
 * deletion rules through the abstract members. Awake binds four hotkey commands and the tree
 * view's double-click, so the injected hotkeys and tree view must already be set when it runs.
 * Adding a track and deleting a selection each run inside one undo group scope, so the several
 * changes inside can be undone as one step.
 */
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.XRProj
{
	public struct AddTrackOptions
	{
		public bool PopRename { get; set; }
		public bool KeepCustomTiming { get; set; }

		public AddTrackOptions(bool popRename, bool keepCustomTiming)
		{
			PopRename = popRename;
			KeepCustomTiming = keepCustomTiming;
		}

		/// <summary>
		/// Pops the rename field after adding and leaves KeepCustomTiming false.
		/// </summary>
		public static AddTrackOptions Default => new(true, false);
	}

	public abstract class TimelineUIManager : MonoBehaviour
	{
		[Inject] protected ITimelineGrid Grid { get; private set; }
		[Inject] protected IHotkeyManager Hotkeys { get; private set; }
		[Inject] protected ITimelineDrawer Drawer { get; private set; }
		[Inject] protected IUndoManager UndoManager { get; private set; }

		[Inject]
		protected UITrackList UITrackList { get; private set; }

		[Inject]
		protected ITimelineSelection Selection { get; private set; }

		[Inject]
		protected VirtualizingTreeView TracksView { get; private set; }

		[Inject] [UsedImplicitly] private IAnimationProcessorService _animationService;

		/// <summary>
		/// Null when the drawer holds no timeline.
		/// </summary>
		[CanBeNull] public ITimelineDrawable Timeline => Drawer.Timeline;

		protected virtual void Awake()
		{
			var view = GetComponentInParent<EditorView>();
			Hotkeys.RegisterCommand("FrameAll", view.Id, false, FrameAll, KeyCode.A, HotkeyFlags.None, true);
			Hotkeys.RegisterCommand("Rename", view.Id, false, RenameTrack, KeyCode.F2, HotkeyFlags.None, true);
			Hotkeys.RegisterCommand("Delete", view.Id, false, TryDelete, KeyCode.Delete, HotkeyFlags.None, true);
			Hotkeys.RegisterCommand("FrameSelection", view.Id, false, FrameSelection, KeyCode.F, HotkeyFlags.None, true);
			TracksView.ItemDoubleClick += OnItemDoubleClick;
		}


		/// <summary>
		/// Frames the grid from the earliest start to the latest end among the double-clicked
		/// items; each item must cast to ITrackDrawable, and Min throws on an empty list.
		/// </summary>
		private void OnItemDoubleClick(object sender, ItemArgs e)
		{
			var items = e.Items.Cast<ITrackDrawable>().ToList();
			float start = items.Min(i => GetStart(i.DataItem));
			float end = items.Max(i => GetEndTime(i.DataItem));

			Grid.Frame(start, end);
		}

		private void FrameAll()
			=> Grid.Frame(0, Timeline.Duration);

		public void FrameSelection()
		{
			// An empty selection has nothing to frame, and frame selections are left alone.
			if (Selection.Count == 0 || Selection.Type == SelectionType.FRAME)
				return;

			var item0 = Selection[0];
			float start = GetStart(item0);
			float end = GetEndTime(item0);
			// Widens the span item by item; items spanning 2–5 and 1–3 give start 1 and end 5.
			for (int i = 1; i < Selection.Count; i++)
			{
				var item = Selection[i];
				float s = GetStart(item);
				float e = GetEndTime(item);

				if (s < start)
					start = s;

				if (e > end)
					end = e;
			}

			Grid.Frame(start, end);
		}

		private float GetEndTime(TimelineNode item)
		{
			// A node starting at 2 with duration 3 ends at 5.
			return GetStart(item) + GetDuration(item);
		}

		public abstract float GetStart(TimelineNode item);

		public abstract float GetDuration(TimelineNode item);
		
		/// <summary>
		/// Deletes only when the selection type and every selected item allow it.
		/// </summary>
		public void TryDelete()
		{
			if (CanDeleteSelection())
				DeleteSelection();
		}

		public bool CanRenameTrack()
		{
			// Renaming needs exactly one selected track that the subclass accepts.
			return Selection.Type == SelectionType.TRACK
			       && Selection.Count == 1
			       && CanRenameTrack(Selection[0]);
		}

		public abstract bool CanRenameTrack(TimelineNode track);

		public void RenameTrack()
		{
			// Looks up the drawable of the single selected node and opens its rename field.
			if (Selection.Count == 1)
				Internal_PopRename(UITrackHelpers.FindDrawable(TracksView, Selection[0]));
		}

		private void Internal_PopRename(ITrackDrawable group)
		{
			// Expands the ancestors and scrolls first, so the tree view item exists before its
			// renamer is looked up; with no renamer nothing happens.
			TracksView.ExpandTo(group.Parent, g => g.Parent);
			TracksView.ScrollIntoView(group);

			var renamer = TracksView
				.GetTreeViewItem(group)
				.GetComponentInChildren<UITextRenamer>();
			if (renamer)
				renamer.PopRename();
		}

		protected virtual ITrackDrawable AddNewTrack(
			TimelineNode trackData,
			TimelineNode groupData)
		{
			return AddNewTrack(trackData, groupData, AddTrackOptions.Default);
		}

		protected virtual ITrackDrawable AddNewTrack(
			TimelineNode trackData,
			TimelineNode groupData,
			AddTrackOptions options)
		{
			ITrackDrawable drawable;
			using (UndoManager.BeginGroupScope())
			{
				drawable = UITrackActions
					.AddNewTrack(TracksView, UITrackList, trackData, groupData, UndoManager);

				// Replaces the selection with the new track, marked as a track selection.
				Selection.Modify(SelectionType.TRACK, () =>
				{
					Selection.Clear();
					Selection.Add(trackData);
				});

				if (options.PopRename)
					Internal_PopRename(drawable);
			}

			trackData.transform.DisableHierarchy();


			var s = GetStart(trackData);
			var e = GetEndTime(trackData);
			// Reframes only when the new track's span is not already in range.
			if (!Grid.IsInRange(s, e))
			{
				Grid.Frame(s, e);
			}

			return drawable;
		}

		public bool CanDeleteSelection()
		{
			return CanDeleteSelection(Selection.Type)
			       && Selection.All(CanDelete);
		}

		public void DeleteSelection()
		{
			using (UndoManager.BeginGroupScope())
			{
				// Snapshots the items and the type before clearing, since the clear empties the
				// selection and sets its type to NONE.
				var deletePending = Selection.Selected.ToArray();
				var selectionType = Selection.Type;
				Selection.Modify(SelectionType.NONE, Selection.Clear);
				// Selection types other than TRACK and CLIP delete nothing.
				switch (selectionType)
				{
					case SelectionType.TRACK:
						Internal_DeleteTracks(deletePending);
						break;
					case SelectionType.CLIP:
						Internal_DeleteClips(deletePending);
						break;
				}
			}
		}

		protected abstract bool CanDeleteSelection(SelectionType selectionType);

		protected abstract bool CanDelete(TimelineNode item);

		protected abstract void Internal_DeleteTracks(IEnumerable<TimelineNode> tracks);

		protected void DeleteTrack(TimelineTrack trackData)
		{
			UITrackActions.DeleteTrack(TracksView, UITrackList, trackData, UndoManager);
		}

		protected abstract void Internal_DeleteClips(IEnumerable<TimelineNode> clips);
	}
}
