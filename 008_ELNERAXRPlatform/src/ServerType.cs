/*
 * Two server kinds, APP and VOIP, with values 0 and 1 in declared order.
 */
namespace ELNERA.XRPlatform
{

	public enum ServerType
	{
		APP,
		VOIP
	}

}
