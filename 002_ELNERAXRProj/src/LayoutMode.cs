/*
 * Chooses between the default layout and a custom one.
 */
namespace ELNERA.XRProj
{
    public enum LayoutMode
    {
        Default,
        Custom
    }
}
