using System;

namespace ELNERA.XRProj
{
    public interface IComponentHandlerService
    {
        /// <summary>
        /// The handler for the component type or its closest base type; null when none.
        /// </summary>
        IComponentHandler GetHandler(Type componentType);
    }
}
