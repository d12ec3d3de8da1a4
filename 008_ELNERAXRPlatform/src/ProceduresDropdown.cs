/*
 * Procedure version of the timeline dropdown, listing every procedure in the scene without
 * filtering.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	public class ProceduresDropdown : TimelineDropdown<IProceduresPlayer, XRProcedure>
	{
		
	}
}
