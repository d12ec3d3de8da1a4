/*
 * Lets one external animation track pick its clip by name from the animations its target animator
 * returns. GetNames refills the parallel _clips and _names arrays, and SetIndex and GetIndex read
 * those arrays by the same index. This means names must be requested before values are read or
 * written. The combo box is shown only when a single track is selected.
 */
using ELNERA.XRProjBase;
using System;
using UnityEngine;
using Zenject;
using System.Linq;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(ExternalAnimationTrack))]
	public class ExternalAnimationTrackInspector : AutoInspector<ExternalAnimationTrack>
	{
		private AnimationClip[] _clips;
		private string[] _names;

		private ExternalAnimator Animator => FirstTarget.Target;
		[Inject] private AnimationsView _animView;

		protected override void Internal_Build()
		{
			AddProperty<ComboBoxProperty>(
				"ExternalClipName",
				GetIndex,
				SetIndex,
				false,
				_ => !HasMultipleTargets
			).SetNamesFunction(GetNames);

		}

		private string[] GetNames()
		{
			_clips = Animator.GetClips().ToArray();
			_names = _clips.Select(c => c.name).ToArray();
			return _names;
		}

		private void SetIndex(object instance, object value)
		{
			var track = Cast(instance);
			var index = (int)value;
			track.ClipName = _names[index];
			// Every clip on the track takes the chosen animation's length as its duration.
			foreach (var clip in track.Clips)
				clip.Duration = _clips[index].length;
			_animView.UpdateTracks();
		}

		private object GetIndex(object instance)
		{
			// A name missing from the list gives a negative index, which is shown as the first
			// entry.
			return Math.Max(_names.IndexOf(Cast(instance).ClipName), 0);
		}
	}
}
