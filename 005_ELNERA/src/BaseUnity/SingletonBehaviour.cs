/*
 * Lazily finds the scene's T with FindObjectOfType and caches it separately for each closed
 * generic type. A null result is not cached, so later reads search again. OnDestroy clears the
 * cache.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
        private static T   _instance;
        private static bool _cached;

        public static T Instance {
            get {
                if (!_cached) {
                    _instance = FindObjectOfType<T>();
                    _cached = _instance != null;
                }

                return _instance;
            }
        }

        protected virtual void OnDestroy() {
            _cached = false;
            _instance = default;
        }
    }
}
