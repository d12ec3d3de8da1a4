/*
 * Inspector for MediaObject that shows an Exposed toggle and ties a MediaPlayer to its playback
 * controls. The controls are bound once in Awake, and each Init loads the selected object's asset
 * into the player.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class MediaInspector : AutoInspector<MediaObject>
	{
		[SerializeField] private MediaPlayer _player = null;
		[SerializeField] private PlaybackControlsManager _controls = null;

		protected override void Awake()
		{
			base.Awake();
			_controls.Init(_player);
		}

		public override void Init(object component)
		{
			base.Init(component);
			// When several targets are selected, the player is released and no asset is opened.
			if (HasMultipleTargets)
			{
				_player.Dispose();
				return;
			}

			_player.Open(FirstTarget.Asset);
		}

		public override void Dispose()
		{
			_player.Dispose();
		}

		protected override void Internal_Build()
		{
			this.AddProperty<GenericProperty<bool>>(nameof(MediaObject.Exposed));
		}
	}
}
