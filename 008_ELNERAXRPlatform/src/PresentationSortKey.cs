/*
 * Names the three orders for sorting presentations: name, local date or server date.
 */
namespace ELNERA.XRPlatform
{
	public enum PresentationSortKey
	{
		Name,
		LocalDate,
		ServerDate,
	}
}
