/*
 * Inspector for plain task steps, with all its behaviour from BaseTaskStepInspector.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(TaskStep))]
	public class TaskStepInspector : BaseTaskStepInspector<TaskStep>
	{
	}
}
