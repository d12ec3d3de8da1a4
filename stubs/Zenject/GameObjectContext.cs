// Stand-in for Zenject's GameObjectContext: a context for one object and its children. In a scene it
// runs when the context above it installs; on a prefab, when the container that copies the prefab
// injects it, before the copy wakes. Either way it runs its own installers, once, into a child of that
// container and injects the objects under it (which the context above leaves to it), as Zenject does.
using System.Collections.Generic;
using System.Linq;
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

        [Inject]
        public void Construct(DiContainer parentContainer)
        {
            Run(parentContainer, GetComponentsInChildren<MonoBehaviour>(true).ToList());
        }
    }
}
