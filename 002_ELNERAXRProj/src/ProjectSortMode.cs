/*
 * Orders project lists by name or by modification date.
 */
namespace ELNERA.XRProj
{
    public enum ProjectSortMode
    {
        Name,
        DateModified
    }
}
