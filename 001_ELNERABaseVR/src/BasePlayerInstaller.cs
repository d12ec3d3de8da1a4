/*
 * Binds the PlayerController found on a parent, under its interface, base class and concrete type,
 * plus a lazily looked-up child voice player and the serialized eye camera and head.
 */
using Zenject;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class BasePlayerInstaller : MonoInstaller
	{
		[SerializeField]
		private Camera _eye;

		[SerializeField]
		private PlayerHead _head;

		/// <summary>
		/// Container.Bind with three types registers the same instance for each, so consumers can
		/// inject it by any of them.
		/// </summary>
		public override void InstallBindings()
		{
			PlayerController player = GetComponentInParent<PlayerController>();
			Container.Bind(typeof(IPlayerController), typeof(PlayerController), player.GetType()).FromInstance(player);
			Container.Bind<IXRVoicePlayer>().FromMethod(() => player.GetComponentInChildren<XRVoicePlayer>()).AsSingle();

			Container.BindInstances(_eye, _head);
		}
	}
}
