/*
 * Timeline view that plays a loaded procedure step by step. It converts between a single timeline
 * time running across all steps and a time inside the current step's animation.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.XRProj
{
	public class ProceduresView : BaseTimelineView<IProceduresPlayer, XRProcedure>
	{
		public const string ID = "Procedures";
		[Inject] private AnimationAnalyzer _analyzer;

		public override string Id { get; } = ID;

		protected override void Awake()
		{
			base.Awake();
			AnimationPlayer.OnPrePlay.AddListener(OnPrePlay);
			Player.AutoPlay = true;
		}

		private void OnPrePlay()
		{
			// When no clip is open before playback, the current step is opened, or the first step
			// if there is no current one.
			if (AnimationPlayer.Clip == null)
			{
				if (Player.CurrentStep != null)
					AnimationPlayer.Open(Player.CurrentStep);
				else if (Player.Steps.Count > 0)
					AnimationPlayer.Open(Player.Steps[0].Step);
			}
		}

		protected override ITimelineDrawable InternalCreateDrawable(XRProcedure item) => DrawablesHelpers.BuildAndInit<ProcedureGroupDrawable>(item);

		protected override void OnPlayHeadMoved(float time)
		{
			_analyzer.FixAllErrors(Player.Clip);

			IReadOnlyList<StepInfo> steps = Player.Steps;
			var start = 0f;
			var found = false;

			// Steps are laid end to end by Duration. With durations 2 and 3, time 3.5 falls in the
			// second step (2 to 5) and seeks it to 1.5. A time on a boundary such as 2 matches the
			// earlier step, and a time past the end lands at the end of the last step.
			for (var i = 0; i < steps.Count; i++)
			{
				var step = (TaskStep)steps[i];
				float end = start + step.Duration;

				if (time >= start && time <= end)
				{
					SeekToStep(step);
					AnimationPlayer.Seek(time - start);
					found = true;
					break;
				}

				start = end;
			}

			if (!found && steps.Count > 0)
			{
				var step = (TaskStep)steps[steps.Count - 1];
				SeekToStep(step);
				AnimationPlayer.Seek(step.Duration);
			}

		}

		protected override void OnPlay()
		{
			_analyzer.FixAllErrors(Player.Clip);
			base.OnPlay();
		}

		private void SeekToStep(TaskStep step)
		{
			if (Player.CurrentStep != step)
				Player.SeekTo(step);
		}

		/// <summary>
		/// Reverse of the walk above: the durations of the steps before the current one plus the
		/// player's time; if the current step is not in the loaded clip, the player's time is
		/// returned unchanged.
		/// </summary>
		protected override float GetPlayHeadTime(float playerTime)
		{
			float time = 0f;

			foreach (ProcedureTask task in LoadedClip.Tasks)
			{
				foreach (TaskStep step in task.Steps)
				{
					if (Player.CurrentStep == step)
						return time + playerTime;

					time += step.Duration;
				}
			}

			return playerTime;
		}
	}
}
