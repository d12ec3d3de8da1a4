using System;
using Cysharp.Threading.Tasks;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Loads the scene of a project through the loader made for the project's type.
    /// </summary>
    public interface IXRProjectLoaderService : IDisposable
    {
        UniTask<XRScene> LoadAsync(IXRProject project);
        IXRProjectLoader GetLoaderFor(IXRProject project);
    }
}
