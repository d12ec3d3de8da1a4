/*
 * Picks and creates a loader for a project based on the project's run-time type, then loads it
 * into an XRScene. The project-to-loader type map is static, shared by all instances and built on
 * first use by InitializeManagersMap. Loaders are created through Zenject's IInstantiator so their
 * dependencies are injected. Only the loader from the most recent LoadAsync is kept, and Dispose
 * releases it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Zenject;

namespace ELNERA.XRProjBase
{
    public partial class XRProjectLoaderService : IXRProjectLoaderService, IDisposable
    {
        [Inject]
        private IInstantiator _instantiator;
        private static Dictionary<Type, Type> _loadersMap;

        private IXRProjectLoader _loader;

        public async UniTask<XRScene> LoadAsync(IXRProject project)
        {
            _loader = GetLoaderFor(project);
            return await _loader.LoadAsync(project);
        }

        public IXRProjectLoader GetLoaderFor(IXRProject project)
        {
            Type loaderType = GetLoaderType(project);
            return (IXRProjectLoader)_instantiator.Instantiate(loaderType);
        }

        [NotNull]
        private static Type GetLoaderType(IXRProject project)
        {
            foreach (KeyValuePair<Type,Type> kvp in GetManagersMap())
            {
                // IsInstanceOfType also matches subclasses and interfaces, so the first entry the
                // project fits decides the loader.
                if (kvp.Key.IsInstanceOfType(project))
                {
                    return kvp.Value;
                }
            }

            // Throws when no key type fits, so the result is never null.
            throw new Exception($"There is no manager in the system capable of handling a project of type {project.GetType()}");
        }

        private static Dictionary<Type, Type> GetManagersMap()
        {
            if (_loadersMap is null)
                InitializeManagersMap();

            return _loadersMap;
        }

        public void Dispose()
        {
            _loader?.Dispose();
        }
    }
}
