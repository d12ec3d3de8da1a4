// Stand-in for Zenject's ProjectContext: the one context that outlives scenes. It is the parent of
// every SceneContext's container; made on first use (empty) unless the host created one with installers.
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-10000)]
    public partial class ProjectContext : Context
    {
        private static ProjectContext _instance;

        public static bool HasInstance => _instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    var gameObject = new GameObject("ProjectContext");
                    DontDestroyOnLoad(gameObject);
                    gameObject.AddComponent<ProjectContext>().Run();
                }
                return _instance;
            }
        }

        protected virtual void Awake() { Run(); }

        private void Run()
        {
            if (Initialized) return;
            if (_instance != null && _instance != this)
            {
                Debug.LogError("Found multiple ProjectContext objects.");
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);
            var container = new DiContainer { DefaultParent = transform };
            Install(container, GetComponentsInChildren<MonoBehaviour>(true).ToList());
        }
    }
}
