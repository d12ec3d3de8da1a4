/*
 * Inspector for a ProcedureTask, building its fields from the TASK templates with keys prefixed
 * "task".
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(ProcedureTask))]
	public class ProcedureTaskInspector : ProcedureDataInspector<ProcedureTask>
	{
		protected override string            FieldPrefix       => "task";
		protected override ProcedureElementType FieldElementType => ProcedureElementType.TASK;
	}
}
