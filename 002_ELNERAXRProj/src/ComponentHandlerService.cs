using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Creates one instance of every IComponentHandler type in the program (injected, so handlers
    /// may ask for services) and finds them by component type.
    /// </summary>
    public class ComponentHandlerService : IComponentHandlerService
    {
        private readonly Dictionary<Type, IComponentHandler> _handlers;

        public ComponentHandlerService(IInstantiator instantiator)
        {
            _handlers = typeof(IComponentHandler).GetAllTypes()
                .Select(type => (IComponentHandler) instantiator.Instantiate(type))
                .ToDictionary(handler => handler.ComponentType);
        }

        public IComponentHandler GetHandler(Type componentType)
        {
            for (var type = componentType; type != null; type = type.BaseType)
            {
                if (_handlers.TryGetValue(type, out var handler)) return handler;
            }

            return null;
        }
    }
}
