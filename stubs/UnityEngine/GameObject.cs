// Stand-in for UnityEngine.GameObject: components, active flags, layers, tags, Find and the scene a
// root object belongs to. CreatePrimitive gives an object with a mesh named after the shape and a renderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        private string _name;
        internal int SceneHandle;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            SceneHandle = SceneManagement.SceneManager.ActiveHandle;
            All.Add(this);
            AddComponentInternal(typeof(Transform), false);
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool rect) : this(name)
        {
            if (rect) ReplaceTransform(new RectTransform());
        }

        /// <summary>As under Unity, the new transform (a RectTransform) takes the old one's place: its parent, sibling index, local pose and children.</summary>
        internal void ReplaceTransform(Transform t)
        {
            var old = (Transform)Components[0];
            t.Attach(this);
            t.TakePlaceOf(old);
            old.Destroyed = true;
            Components[0] = t;
        }

        public override string name { get => _name; set => _name = value; }
        public GameObject gameObject => this;
        public Transform transform => (Transform)Components[0];
        /// <summary>
        /// Any int is stored as the layer here, while Unity logs an error for a value outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list; CompareTag and the tag searches below likewise only
        /// compare strings and never report an undefined tag.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy) && !Destroyed;

        public SceneManagement.Scene scene => new SceneManagement.Scene(transform.root.gameObject.SceneHandle);

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = activeInHierarchy;
            _activeSelf = value;
            var after = activeInHierarchy;
            if (before != after) StandInEngine.OnHierarchyActiveChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponentInternal(type, true); }

        internal Component AddComponentInternal(Type type, bool runLifecycle)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null && !needed.IsAbstract) AddComponentInternal(needed, runLifecycle);
            }

            Component c;
            if (type == typeof(RectTransform) && Components.Count > 0 && !(Components[0] is RectTransform))
            {
                c = new RectTransform();
                ReplaceTransform((Transform)c);
                return c;
            }

            c = CreateComponent(type);
            c.Attach(this);
            Components.Add(c);
            if (runLifecycle && activeInHierarchy) StandInEngine.Awaken(new List<Component> { c });
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return Components.FirstOrDefault(c => !c.Destroyed && c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return Components.Where(c => !c.Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        /// <summary>
        /// Asked from an object that is not active in the hierarchy (a template, or a prefab copy that
        /// a container injects before it wakes), the object itself and the children switched on below
        /// it are searched, as under Unity.
        /// </summary>
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(this, type, includeInactive, result);
            else
            {
                result.AddRange(GetComponents(type));
                foreach (var child in transform.Children.ToArray()) Collect(child.gameObject, type, includeInactive, result, true);
            }
            return result.ToArray();
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result, bool bySelf = false)
        {
            if (!includeInactive && !(bySelf ? go.activeSelf : go.activeInHierarchy)) return;
            result.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.Children.ToArray()) Collect(child.gameObject, type, includeInactive, result, bySelf);
        }

        public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) { return GetComponentsInParent(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

        /// <summary>
        /// Asked from an object that is not active in the hierarchy (a prefab copy that a container
        /// injects before it wakes), the search takes in its parents, as under Unity.
        /// </summary>
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            includeInactive |= !activeInHierarchy;
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents(type));
            return result.ToArray();
        }

        /// <summary>
        /// The options argument is ignored, so a call that no component receives passes silently
        /// here, unlike Unity, which logs an error under RequireReceiver; BroadcastMessage below
        /// does the same.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in Components.OfType<MonoBehaviour>().ToArray()) LifecycleMethods.Invoke(c, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>()) LifecycleMethods.Invoke(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/');
                var root = All.FirstOrDefault(g => g && g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
                var found = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }

            return All.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return All.FirstOrDefault(g => g && g.activeInHierarchy && g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return All.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray(); }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unlike Unity, the primitive gets no collider, and its mesh holds only the shape's
            // name with no vertices.
            var primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }

        internal override void DestroyNow()
        {
            if (Destroyed) return;
            var wasActive = activeInHierarchy;
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in Components.Skip(1).Reverse().ToArray()) StandInEngine.DestroyComponent(c, wasActive);
            transform.SetParent(null, false);
            transform.Destroyed = true;
            Destroyed = true;
            All.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
