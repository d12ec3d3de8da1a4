/*
 * Keys for sorting models by name, date or file extension.
 */
namespace ELNERA.XRProj
{
    public enum ModelSortKey
    {
        Name,
        Date,
        Extension
    }
}
