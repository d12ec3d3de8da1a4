// Stand-in for Zenject's MonoInstaller: a scene component whose InstallBindings adds bindings to the
// Container of the context that runs it.
using UnityEngine;

namespace Zenject
{
    public abstract partial class MonoInstaller : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();
    }
}
