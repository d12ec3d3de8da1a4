/*
 * Holds the project and extra data of the presentation being opened, together with the ordered
 * list of connect tasks. Close clears the open flag and the task list but keeps Data and
 * ExtraData.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	public class PresentationSession
	{
		public bool IsOpen { get; private set; }
		public IXRProject Data;
		public object ExtraData;
		public readonly List<IPresentationTask> ConnectTasks = new();

		public void Open(IXRProject data, object extraData)
		{
			Data = data;
			ExtraData = extraData;
			IsOpen = true;
		}

		public void Close()
		{
			IsOpen = false;
			ConnectTasks.Clear();
		}

		public void AddTask(IPresentationTask task)
		{
			ConnectTasks.Add(task);
		}

		public void AddTasks(IEnumerable<IPresentationTask> tasks)
		{
			ConnectTasks.AddRange(tasks);
		}

		public IPresentationTask GetTask(int index)
		{
			// Throws if the index is outside the task list.
			return ConnectTasks[index];
		}
	}
}
