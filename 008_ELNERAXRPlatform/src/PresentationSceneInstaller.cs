using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
	/// <summary>
	/// Binds the serialized scene instance so PresentationScene and its interfaces resolve to that
	/// one object.
	/// </summary>
	public class PresentationSceneInstaller : MonoInstaller
	{
		[SerializeField] PresentationScene _scene;

		public override void InstallBindings()
		{
			Container
				.BindInterfacesAndSelfTo<PresentationScene>()
				.FromInstance(_scene);
			// The clip processors that move the camera (frame target, hotspot) move the local player.
			Container.Bind<FrameCamera>().To<PresentationFrameCamera>().FromComponentInHierarchy().AsSingle();
		}
	}
}
