/*
 * Inspector for a whole XRProcedure, building its fields from the PROCEDURE templates with keys
 * prefixed "procedure".
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(XRProcedure))]
	public class ProcedureInspector : ProcedureDataInspector<XRProcedure>
	{
		protected override string            FieldPrefix       => "procedure";
		protected override ProcedureElementType FieldElementType => ProcedureElementType.PROCEDURE;
	}
}
