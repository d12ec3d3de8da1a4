/*
 * Defines the callback shape for a switch between procedure tasks and its reason.
 */
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Either task may be null, so handlers should check both before use.
	/// </summary>
	public delegate void ProcedureTaskChangedDelegate(
		[CanBeNull] ProcedureTask from,
		[CanBeNull] ProcedureTask to,
		ChangeTaskReason reason
	);
}
