// Stand-in for Zenject's SceneContext: on Awake (before the scene's other scripts) it installs its
// installers into a child of the project container and injects every MonoBehaviour of its scene.
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public partial class SceneContext : Context
    {
        protected virtual void Awake() { Run(); }

        public void Run()
        {
            if (Initialized) return;
            var injectables = gameObject.scene.GetRootGameObjects()
                .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true));
            Install(new DiContainer(ProjectContext.Instance.Container), injectables.ToList());
        }
    }
}
