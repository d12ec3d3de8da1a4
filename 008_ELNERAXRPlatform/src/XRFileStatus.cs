/*
 * A file's state; None is first, so it is also the enum's default value.
 */
namespace ELNERA.XRPlatform
{
	public enum XRFileStatus
	{
		None,
		Outdated,
		UpToDate
	}
}
