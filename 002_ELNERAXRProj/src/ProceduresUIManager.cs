/*
 * Adapts the timeline editor to procedures, whose tracks nest procedure, task and step. It gives
 * timeline positions for tasks and steps, creates procedures, tasks and steps, and chooses where a
 * new step goes from the current selection. Adding and deleting tracks run inside undo groups that
 * also refresh the procedures player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
	public class ProceduresUIManager : TimelineUIManager
	{
		[Inject] private EditorSceneManager _sceneManager;
		[Inject] private ProceduresView _proceduresView;

		[Inject] private ProceduresPlayer _proceduresPlayer;

		[CanBeNull]
		public XRProcedure Procedure => Timeline?.DataItem as XRProcedure;

		public override bool CanRenameTrack(TimelineNode track) =>track is XRProcedure || track is ProcedureTask;

		/// <summary>
		/// Tasks and steps compute their start from the loaded procedure; any other node starts at
		/// 0.
		/// </summary>
		public override float GetStart(TimelineNode item)
		{
			switch (item)
			{
				case ProcedureTask task:
					return task.CalculateStart(Procedure);
				case TaskStep step:
					return step.CalculateStart(Procedure);
				default:
					return 0;
			}
		}

		/// <summary>
		/// The explicit cast throws InvalidCastException for a node that is not ProcedureData.
		/// </summary>
		public override float GetDuration(TimelineNode item) => ((ProcedureData)item).Duration;

		/// <summary>
		/// The new procedure is added to the scene first, then loaded into the view.
		/// </summary>
		public void CreateProcedure()
		{
			var procedure = XRNode.New<XRProcedure>(null);
			_sceneManager.AddObject(procedure);
			_proceduresView.Load(procedure);
		}

		/// <summary>
		/// Allowed with nothing selected or a procedure track selected, but CreateTask always adds
		/// under the timeline's root item.
		/// </summary>
		public bool CanCreateTask() => Timeline?.DataItem != null && (Selection.Count == 0 || SelectionIsTrack<XRProcedure>());

		public void CreateTask() => AddNewTrack(ProcedureUtil.ProcedureTaskWithStep(), Timeline.DataItem);
		public bool CanCreateStep() => Timeline?.DataItem != null && (Selection.Count == 0 || SelectionIsTrack<ProcedureTask>());

		public void CreateStep() => Internal_CreateStep<TaskStep>();
		public void CreateStaticStep() => Internal_CreateStep<StaticTaskStep>();

		/// <summary>
		/// With nothing selected, the step is wrapped in a new task under the root. With a task
		/// selected, the step is named after the task plus its next number, e.g. task "Weld"
		/// holding 2 steps gives "Weld3". Any other selection does nothing.
		/// </summary>
		private void Internal_CreateStep<T>() where T : TaskStep
		{
			if (Selection.Count == 0)
			{
				var task = ProcedureUtil.Create<ProcedureTask>();
				task.AddStep(ProcedureUtil.Create<T>());
				AddNewTrack(task, Timeline.DataItem);
			}
			else if (SelectionIsTrack<ProcedureTask>())
			{
				var task     = (ProcedureTask)Selection[0];
				var taskStep = ProcedureUtil.Create<T>(task.name + (task.Steps.Count + 1));
				AddNewTrack(taskStep, task);
				return;
			}
		}

		public void AddTask(ProcedureTask task) => AddNewTrack(task, Procedure);

		/// <summary>
		/// Placement follows the selection: into a selected task, or into the task that holds a
		/// selected step. A selected procedure gets a new task wrapping the step. Otherwise the
		/// step goes into the last task of the timeline's procedure, or into a new task if it has
		/// none.
		/// </summary>
		public void AddStep(TaskStep step)
		{
			if (Selection.Count == 1)
			{
				if (Selection[0] is ProcedureTask task)
				{
					AddNewTrack(step, task);
					return;
				}
				if (Selection[0] is TaskStep taskStep)
				{
					// First throws InvalidOperationException if no task holds the selected step.
					var parentTask = Drawer.Timeline.CastAs<XRProcedure>().Tasks.First(t => t.Steps.Contains(taskStep));
					AddNewTrack(step, parentTask);
					return;
				}
			}

			if (Selection.Count == 1 && Selection[0] is XRProcedure procedure)
			{
				ProcedureTask newTask = ProcedureUtil.Create<ProcedureTask>();
				newTask.AddStep(step);
				AddNewTrack(newTask, procedure);
				return;
			}

			// Reached with no selection, several items selected, or one item that is not a task,
			// step or procedure.
			var timelineProcedure = Drawer.Timeline.CastAs<XRProcedure>();
			if (timelineProcedure.Tasks.Count > 0)
				AddNewTrack(step, timelineProcedure.Tasks.Last());
			else
			{
				ProcedureTask newTask = ProcedureUtil.Create<ProcedureTask>();
				newTask.AddStep(step);
				AddNewTrack(newTask, timelineProcedure);
			}
		}
		public void AddStep(TaskStep taskStep, ProcedureTask task) => AddNewTrack(taskStep, task);

		/// <summary>
		/// Only the first selected item's type is checked.
		/// </summary>
		private bool SelectionIsTrack<TType>() where TType : ProcedureData => Selection.Type == SelectionType.TRACK && Selection[0] is TType;

		#region ITimelineUIManager

		/// <summary>
		/// The undo group brackets the insert with player refreshes: the first command refreshes on
		/// undo, the second now and on redo, so playback matches the data either way.
		/// </summary>
		protected override ITrackDrawable AddNewTrack(TimelineNode trackData, TimelineNode groupData, AddTrackOptions options)
		{
			using (UndoManager.BeginGroupScope())
			{
				UndoManager.AddCommand(null, _proceduresPlayer.OnDataChanged);
				ITrackDrawable added = base.AddNewTrack(trackData, groupData, options);
				UndoManager.AddCommand(_proceduresPlayer.OnDataChanged, null, true);
				return added;
			}
		}

		/// <summary>
		/// Only tracks can be deleted, and among them only tasks and steps, so the procedure itself
		/// cannot be deleted here.
		/// </summary>
		protected override bool CanDeleteSelection(SelectionType selectionType) => selectionType == SelectionType.TRACK;

		protected override bool CanDelete(TimelineNode item) => item is ProcedureTask || item is TaskStep;

		/// <summary>
		/// Deletions share one undo group so a multi-track delete undoes in one step, with the
		/// player refreshed on both sides (now and on redo, and on undo).
		/// </summary>
		protected override void Internal_DeleteTracks(IEnumerable<TimelineNode> tracks)
		{
			using (UndoManager.BeginGroupScope())
			{
				UndoManager.AppendCommand(null, _proceduresPlayer.OnDataChanged);

				// Each delete is given the same undo manager, so its commands fall inside the open
				// group.
				foreach (TimelineNode item in tracks)
					UITrackActions.DeleteTrack(TracksView, UITrackList, item, UndoManager);

				UndoManager.AppendCommand(_proceduresPlayer.OnDataChanged, null, true);
			}
		}

		protected override void Internal_DeleteClips(IEnumerable<TimelineNode> clips) => throw new NotSupportedException("Deleting clips is not supported");

		#endregion
	}
}
