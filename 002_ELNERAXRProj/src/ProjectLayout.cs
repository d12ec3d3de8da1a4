/*
 * The two layout kinds a project can use: Sop or Catalog.
 */
namespace ELNERA.XRProj
{
    public enum ProjectLayout
    {
        Sop,
        Catalog
    }
}
