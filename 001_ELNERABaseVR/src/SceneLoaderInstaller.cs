/*
 * Binds one SceneLoaderService, created as a component on a new GameObject, as a Zenject
 * singleton.
 */
using Zenject;

namespace ELNERA.BaseVR
{
	public class SceneLoaderInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container
				.Bind<SceneLoaderService>()
				.FromNewComponentOnNewGameObject()
				.AsSingle();
		}
	}
}
