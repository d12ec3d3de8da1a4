/*
 * Field by which media items are sorted: name or date.
 */
namespace ELNERA.XRProj
{
    public enum MediaSortKey
    {
        Name,
        Date
    }
}
