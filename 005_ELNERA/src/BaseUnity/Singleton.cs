namespace ELNERA.BaseUnity {
    /// <summary>
    /// Lazy, non-thread-safe global instance, created by the first Instance access. For value types
    /// the null check is always false.
    /// </summary>
    public class Singleton<T> where T : new() {
        private static T _instance;
        public static T Instance {
            get {
                if (_instance == null) {
                    _instance = new T();  // create instance only if not loaded before
                }
                return _instance;
            }
        }
    }
}
