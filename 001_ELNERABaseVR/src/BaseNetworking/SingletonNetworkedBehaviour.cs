using UnityEngine;

namespace ELNERA.BaseNetworking
{
    /// <summary>
    /// A networked behaviour of which the scene holds one: Instance is the last one awoken, and is
    /// cleared when it is destroyed.
    /// </summary>
    public abstract class SingletonNetworkedBehaviour<T> : NetworkedBehaviour where T : SingletonNetworkedBehaviour<T>
    {
        public static T Instance { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            if (Instance != null && Instance != this)
                Debug.LogWarning($"A second {typeof(T).Name} replaces the first.");
            Instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
