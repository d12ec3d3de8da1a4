/*
 * Gives the current scene context, such as editor or presentation.
 */
namespace ELNERA.XRProjBase
{
    public interface IXRSceneContextResolver
    {
        XRSceneContext GetContext();
    }
}
