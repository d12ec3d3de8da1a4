using ELNERA.BaseNetworking.Zenject;
using Zenject;

namespace ELNERA.BaseVR
{
	public class SceneLoaderInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			// A single service on its own GameObject, created when first resolved.
			Container
				.Bind<SceneLoaderService>()
				.FromNewComponentOnNewGameObject()
				.AsSingle();

			// The players that the loaded scenes spawn through Photon are copied with injection.
			Photon.Pun.PhotonNetwork.PrefabPool = new ZenjectPrefabPool(Container);
		}
	}
}
