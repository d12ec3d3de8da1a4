/*
 * Builds the ordered task chain for entering a presentation. The order is: load the Presentation
 * scene, load the project, then join or create the room. Tasks are created through the DI
 * instantiator, so their [Inject] fields are filled and the given arguments go to their
 * constructors.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRPlatform
{
	public interface IPresentationTasksService
	{
		public IEnumerable<IPresentationTask> GetTasks(
			IXRProject project,
			JoinPresentationOptions options);
	}

	public class PresentationTasksService : IPresentationTasksService
	{
		[Inject] IInstantiator _instantiator;

		[Inject] LicenseManager _licenseManager;

		TTask CreateTask<TTask>(params object[] args) where TTask : IPresentationTask
		{
			return _instantiator.Instantiate<TTask>(args);
		}

		/// <summary>
		/// An iterator, so tasks are only created as they are enumerated, and a new set is created
		/// on each enumeration. The JoinRoomTask receives the same LoadProjectTask instance so it
		/// can read its scene and project.
		/// </summary>
		public IEnumerable<IPresentationTask> GetTasks(IXRProject project, JoinPresentationOptions options)
		{
			yield return CreateTask<LoadSceneTask>();
			LoadProjectTask projTask = CreateTask<LoadProjectTask>(project);
			yield return projTask;
			yield return CreateTask<JoinRoomTask>(options, projTask);
		}
	}
}
