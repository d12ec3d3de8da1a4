using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Prepares the components of one type in a loaded scene for a context (editor or presentation).
    /// </summary>
    public interface IObjectProcessor
    {
        Type ComponentType { get; }
        XRSceneContext Context { get; }
        int Order { get; }
        void Process(Component component);
    }
}
