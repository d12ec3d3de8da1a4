using System.Collections;

using Cysharp.Threading.Tasks;

using UnityEngine.LowLevel;

namespace ELNERA.XRProjBase
{
	/// <summary>
	/// Deterministic extension methods for <see cref="UniTask"/>.
	/// </summary>
	public static class UniTaskExtensions
	{
		/// <summary>
		/// Waits for the UniTask to finish execution.
		/// </summary>
		/// <typeparam name="T">The type to be waited on.</typeparam>
		/// <param name="task">The task to be waited on.</param>
		/// <returns>Returns the generic result at the end of the task.</returns>
		public static T Wait<T>(this UniTask<T> task)
		{
			T result = default;
			Internal_RunCoroutine(task.ToCoroutine(r => result = r));
			return result;
		}

		/// <summary>
		/// Waits for the UniTask to finish execution.
		/// </summary>
		/// <param name="task">The task to be waited on.</param>
		public static void Wait(this UniTask task) => Internal_Wait(task);

		static void Internal_Wait(UniTask task) => Internal_RunCoroutine(task.ToCoroutine());

		static void Internal_RunCoroutine(IEnumerator routine)
		{
			// The task's coroutine is stepped synchronously on the calling thread, with a full
			// player loop pass after each step. This lets awaited frames and delays advance
			// without returning to the engine. Nested enumerators run inline.
			while (routine.MoveNext())
			{
				if (routine.Current is IEnumerator r)
				{
					Internal_RunCoroutine(r);
				}

				ForceUpdate();
			}
		}

		/// <summary>
		/// Forces an execution of all current updates.<br />
		/// This is helpful for UniTask wait functionality.
		/// </summary>
		static void ForceUpdate() => ExecuteUpdate(PlayerLoop.GetCurrentPlayerLoop());

		static void ExecuteUpdate(PlayerLoopSystem loop)
		{
			// This recurses through every subsystem, invoking each update delegate in player loop
			// order.
			loop.updateDelegate?.Invoke();
			if (loop.subSystemList == null)
			{
				return;
			}


			foreach (PlayerLoopSystem l in loop.subSystemList)
			{
				ExecuteUpdate(l);
			}
		}
	}
}
