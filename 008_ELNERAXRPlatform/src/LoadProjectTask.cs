/*
 * Presentation task that loads a project's scene through the project loader and activates it. It
 * then takes a 512×512 preview screenshot for every hotspot, including inactive ones, and applies
 * the scene's skybox. LoadedScene is assigned last, so it stays null until everything else has
 * succeeded. Later tasks and bookmark items read the scene and the previews.
 */
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRPlatform
{
	using XRProjBase;
	using Zenject;

	public class LoadProjectTask : IPresentationTask
	{
		[Inject] IXRProjectLoaderService _projectLoader;
		[Inject] SkyboxManager _skyManager;

		public PresentationTaskId Id => PresentationTaskId.LoadAssemblies;
		public bool RetryOnError => false;

		public XRScene LoadedScene { get; private set; }

		public IXRProject Project { get; private set; }

		public LoadProjectTask(IXRProject project)
		{
			Project = project;
		}

		public async UniTask Execute()
		{
			XRScene scene = await _projectLoader.LoadAsync(Project);
			scene.IsActive = true;
			var hotspots = scene.GetObjects<Hotspot>(true);
			foreach (Hotspot hp in hotspots)
			{
				// The camera sits 1.8 units above the hotspot and is pitched 30 degrees about its
				// local X axis.
				Vector3 shotPosition = hp.GetPosition() + Vector3.up * 1.8f;
				Quaternion shotRotation = hp.GetRotation() * Quaternion.Euler(30, 0, 0);

				const int shotHeight = 512;
				const int shotWidth = 512;

				hp.Preview = ScreenshotHelper.TakeScreenShot(
					shotPosition, shotRotation, shotWidth, shotHeight, false);
			}
			_skyManager.ApplySky(scene.Skybox);
			LoadedScene = scene;
		}

		public async UniTask Undo()
		{
			// Undo releases the loader's resources rather than unloading the scene directly.
			_projectLoader.Dispose();
		}
	}
}
