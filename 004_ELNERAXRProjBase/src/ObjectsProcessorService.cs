/*
 * Instantiates every IObjectProcessor type through Zenject on construction, sorts the processors
 * by Order and groups them by scene context. Process asks the resolver for the current context and
 * runs that group's processors in order. Each processor runs over all matching components under a
 * root.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    public class ObjectsProcessorService : IObjectProcessorService
    {
        private Dictionary<XRSceneContext, List<IObjectProcessor>> _processorMap;
        private readonly IInstantiator _instantiator;
        private readonly IXRSceneContextResolver _contextResolver;

        [Inject]
        public ObjectsProcessorService(IXRSceneContextResolver contextResolver, IInstantiator instantiator)
        {
            _contextResolver = contextResolver;
            _instantiator = instantiator;
            InitProcessorsMap();
        }

        private void InitProcessorsMap()
        {
            // OrderBy comes before GroupBy so that each context's list stays sorted by Order,
            // since grouping preserves source order.
            _processorMap = TypeUtils.GetAllTypes(typeof(IObjectProcessor), false)
                .Select(type => (IObjectProcessor) _instantiator.Instantiate(type))
                .OrderBy(processor => processor.Order)
                .GroupBy(tuple => tuple.Context)
                .ToDictionary(group => group.Key, group => group.ToList());
        }

        public void Process(Transform root)
        {
            var context = _contextResolver.GetContext();

            // Throws KeyNotFoundException if no processor declared the current context.
            foreach (var processor in _processorMap[context])
                Process(root, processor);
        }

        private void Process(Transform root, IObjectProcessor processor)
        {
            // Passing true includes components on inactive objects, and the root itself is
            // searched as well.
            var components = root.GetComponentsInChildren(processor.ComponentType, true);

            foreach (var component in components)
                processor.Process(component);
        }
    }
}
