// Stand-in for Zenject's ZenAutoInjecter: put on a prefab, it injects the MonoBehaviours of a copy made with a
// plain Instantiate (as a list or tree view makes its rows) from the container of the nearest context above it
// (a GameObjectContext, else its scene's context, else the project context), when the copy wakes.
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public class ZenAutoInjecter : MonoBehaviour
    {
        private void Awake()
        {
            // The nearest context above the copy (a GameObjectContext), else its scene's context.
            Context context = transform.parent != null ? transform.parent.GetComponentInParent<GameObjectContext>(true) : null;
            if (context == null || !context.Initialized)
                context = gameObject.scene.GetRootGameObjects()
                    .SelectMany(root => root.GetComponentsInChildren<SceneContext>(true))
                    .FirstOrDefault(c => c.Initialized);
            var container = context != null ? context.Container : ProjectContext.Instance.Container;
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>(true))
                if (!(behaviour is ZenAutoInjecter)) container.Inject(behaviour);
        }
    }
}
