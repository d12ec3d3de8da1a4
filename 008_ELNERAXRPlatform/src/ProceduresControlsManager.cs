/*
 * Specialises the timeline controls manager for procedures: the procedures dropdown, player and
 * clip types.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	public class ProceduresControlsManager : TimelineControlsManager<ProceduresDropdown, IProceduresPlayer, XRProcedure>
	{
	}
}
