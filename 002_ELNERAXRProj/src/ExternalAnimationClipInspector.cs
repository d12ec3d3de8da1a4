/*
 * Inspector for external animation clips that extends the loopable clip fields with a FixDuration
 * button. Init resolves the clip, its track and the track's animator, so the button can read the
 * length of the animator state the track names.
 */
using ELNERA.XRProjBase;
using System;
using Zenject;
using UnityEngine;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(ExternalAnimationClip))]
	public class ExternalAnimationClipInspector : LoopableClipInspector
	{
		private ExternalAnimationClip _clip;
		private ExternalAnimationTrack _track;
		private AnimationClip[] _clips;
		private ExternalAnimator _animator;
		public override Type ComponentType => typeof(ExternalAnimationClip);
		[Inject] private AnimationsView _animView;

		public override void Init(object component)
		{
			// The component arrives as an object array, and only its first element is treated as
			// the clip. The track and animator are resolved before base.Init runs.
			var array = (object[])component;
			_clip = (ExternalAnimationClip)array[0];
			_track = (ExternalAnimationTrack)EditorTimelineUtils.GetTrack(_clip);
			_animator = _track.Target;
			base.Init(component);
		}

		protected override void Internal_Build()
		{
			base.Internal_Build();
			AddProperty(new ButtonProperty("FixDuration", FixDuration));
		}

		private void FixDuration()
		{
			// Only the first clip gets the new duration: the length of the animator state named by
			// the track's ClipName.
			_clip.Duration = _animator.GetState(_track.ClipName).length;
			_animView.UpdateTracks();
		}
	}
}
