/*
 * Registers the meeting scene's dependencies with Zenject. The serialized scene objects are bound
 * as instances, and the controller is bound as a singleton under its interfaces and its own type.
 * The offline flag, the local player and its voice player are read from Photon and
 * PlayerController.Owner when they are resolved.
 */
using Zenject;
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Used as the base bindings for the MeetingScene
	/// </summary>
	public class BaseVRSceneInstaller : MonoInstaller
	{
		[SerializeField]
		private CanvasScreen _canvasScreen;
		[SerializeField]
		private MediaManager _mediaManager;
		[SerializeField]
		private MeetingController _remoteActions;

		public override void InstallBindings()
		{
			Container.BindInstances(
				_canvasScreen,
				_mediaManager
			);

			Container
				.Bind<bool>()
				.WithId("NetworkOfflineMode")
				.FromMethod(() => Photon.Pun.PhotonNetwork.OfflineMode);

			Container.BindInterfacesAndSelfTo<MeetingController>()
				.FromInstance(_remoteActions)
				.AsSingle();

			// Lazy means Owner is read only when something first asks for the player, so the
			// player can be spawned after the bindings are installed.
			Container
				.Bind<IPlayerController>()
				.FromMethod(() => PlayerController.Owner)
				.AsSingle()
				.Lazy();

			Container
				.Bind<IXRVoicePlayer>()
				.FromMethod(GetOwnerVoicePlayer)
				.AsSingle()
				.Lazy();
		}

		private XRVoicePlayer GetOwnerVoicePlayer()
		{
			return PlayerController.Owner.GetComponentInChildren<XRVoicePlayer>();
		}
	}
}
