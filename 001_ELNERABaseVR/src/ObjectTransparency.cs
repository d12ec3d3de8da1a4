/*
 * Fades an object between an opaque look and a transparent look. The choice is kept in the
 * networked integer state, so every client follows MakeOpaque and MakeTransparent. Both looks are
 * tweened on a per-instance copy of the transparent material. The renderer switches to that copy
 * before fading to transparent, and switches to the opaque material only once the fade back has
 * finished.
 */
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class ObjectTransparency : NetworkedState
	{
		public Material OpaqueMaterial;
		public Material TransparentMaterial;

		public float FadeTime = 0.5f;

		public TransparencyState InitialState = TransparencyState.Off;

		public MaterialState OpaqueStateProperties;
		public MaterialState TransparentStateProperties;

		private Renderer _objRenderer;

		private void Awake()
		{
			// The copy keeps the tweens from changing the shared material asset that other objects
			// may use.
			TransparentMaterial = Instantiate(TransparentMaterial);
			_objRenderer = GetComponent<Renderer>();
			_objRenderer.material = TransparentMaterial;

			// Set locally without an RPC, so each client starts from InitialState.
			State = (int)InitialState;
			StateChanged();
		}

		private void KillAllTweeners()
		{
			OpaqueStateProperties.KillAllTweeners();
			TransparentStateProperties.KillAllTweeners();
		}

		private void GoToState(MaterialState state, DG.Tweening.TweenCallback callback = null)
		{
			KillAllTweeners();

			for (int i = 0; i < state.ColorProperties.Length; i++)
			{
				// Only one tween carries the callback, so it runs once: the first color property,
				// or the first float property when there are no colors. If a state has neither,
				// the callback never runs.
				state.ColorProperties[i].TweenTo(TransparentMaterial, FadeTime, i == 0 ? callback : null);
			}

			for (int i = 0; i < state.FloatProperties.Length; i++)
			{
				state.FloatProperties[i].TweenTo(TransparentMaterial, FadeTime, i == 0 && state.ColorProperties.IsNullOrEmpty() ? callback : null);
			}
		}

		public void MakeOpaque()
		{
			SetState((int)TransparencyState.Off);
		}

		public void MakeTransparent()
		{
			SetState((int)TransparencyState.On);
		}

		public override void StateChanged()
		{
			var state = (TransparencyState)State;
			switch (state)
			{
				case TransparencyState.On:
					_objRenderer.material = TransparentMaterial;
					GoToState(TransparentStateProperties);
					break;
				case TransparencyState.Off:
					GoToState(OpaqueStateProperties, () =>
					{
						_objRenderer.material = OpaqueMaterial;
					});
					break;
			}
		}

		[ContextMenu("Transparent")]
		private void Transparent()
		{
			MakeTransparent();
		}

		[ContextMenu("Opaque")]
		private void Opaque()
		{
			MakeOpaque();
		}
	}
}
