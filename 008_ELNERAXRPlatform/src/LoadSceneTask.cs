/*
 * Presentation task that switches the application to the Presentation scene, and back to the Lobby
 * scene on Undo.
 */
using Cysharp.Threading.Tasks;
using Zenject;

namespace ELNERA.XRPlatform
{
	public class LoadSceneTask : IPresentationTask
	{
		readonly XRApplication _application;

		public PresentationTaskId Id => PresentationTaskId.LoadScene;

		/// <summary>
		/// Reports done only once the application's current scene is Presentation.
		/// </summary>
		public bool IsDone => _application.Scene == XRAppScene.Presentation;

		public bool HasError => false;

		public bool RetryOnError => false;

		[Inject]
		public LoadSceneTask(XRApplication application)
		{
			_application = application;
		}

		/// <summary>
		/// Execute is implemented explicitly, so it can only be called through the interface.
		/// </summary>
		async UniTask IPresentationTask.Execute()
		{
			await _application.LoadScene(XRAppScene.Presentation);
		}

		public async UniTask Undo()
		{
			await _application.LoadScene(XRAppScene.Lobby);
		}
	}
}
