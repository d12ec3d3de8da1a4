/*
 * Turns one project into a scene asynchronously; Dispose releases the loader.
 */
using Cysharp.Threading.Tasks;

namespace ELNERA.XRProjBase
{
    public interface IXRProjectLoader
    {
        UniTask<XRScene> LoadAsync(IXRProject project);
        void Dispose();
    }
}
