/*
 * Kind of change to make: add, remove or replace an item.
 */
namespace ELNERA.XRProj
{
    public enum Operation
    {
        Add,
        Remove,
        Replace
    }
}
