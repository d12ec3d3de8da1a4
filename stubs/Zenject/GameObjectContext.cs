// Stand-in for Zenject's GameObjectContext: a context for one object and its children. When the
// context above it installs, it runs its own installers into a child of that container and injects
// the objects under it (which the context above leaves to it).
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public partial class GameObjectContext : Context
    {
        internal void Run(DiContainer parent, IEnumerable<MonoBehaviour> injectables)
        {
            if (Initialized) return;
            Install(new DiContainer(parent) { DefaultParent = transform }, injectables);
        }
    }
}
