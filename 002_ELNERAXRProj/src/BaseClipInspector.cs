/*
 * Adds editable Start and Duration number fields to every clip inspector built on it. Each setter
 * writes the clip through Cast and then has the injected animations view refresh its tracks, so
 * the timeline shows the edit at once.
 */
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRProj
{
	public abstract class BaseClipInspector<T> : AutoInspector<T> where T : TimelineClip
	{
		[Inject] private AnimationsView _animations;

		protected override void Internal_Build()
		{
			AddProperty<NumberProperty>(nameof(TimelineClip.Start), GetStart, SetStart, true);
			AddProperty<NumberProperty>(nameof(TimelineClip.Duration), GetDuration, SetDuration, true);
		}

		private object GetStart(object instance) => Cast(instance).Start;
		private object GetDuration(object instance) => Cast(instance).Duration;

		private void SetStart(object instance, object start)
		{
			// The value arrives boxed, so the cast needs a boxed float; a boxed double or int
			// would throw.
			Cast(instance).Start = (float)start;
			_animations.UpdateTracks();
		}

		private void SetDuration(object instance, object duration)
		{
			Cast(instance).Duration = (float)duration;
			_animations.UpdateTracks();
		}
	}
}
