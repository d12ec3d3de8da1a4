// Stand-in for Zenject's GameObjectContext: a context on an object of a prefab. When the container
// that copies the prefab injects it, it runs its installers into a sub-container of that container
// and injects the MonoBehaviours under it, all before the copy wakes, as Zenject does.
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public partial class GameObjectContext : Context
    {
        [Inject]
        public void Construct(DiContainer parentContainer)
        {
            if (Initialized) return;
            Install(new DiContainer(parentContainer) { DefaultParent = transform }, GetComponentsInChildren<MonoBehaviour>(true).ToList());
        }
    }
}
