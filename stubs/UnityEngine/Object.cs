// Stand-in for UnityEngine.Object: Unity's null rules (a destroyed object equals null), names,
// instance ids, Instantiate (copies a hierarchy and its serialized fields), Destroy at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public partial class Object
    {
        private static int _nextId = 1;
        /// <summary>
        /// Unity gives objects created at run time negative instance ids; this stub numbers every
        /// object it constructs upward from 1.
        /// </summary>
        private readonly int _instanceId = _nextId++;
        internal bool Destroyed;

        // The engine object behind the managed one, as Unity keeps it: a zero pointer reads as
        // destroyed (the editor's undoable delete clears and restores it).
        private IntPtr m_CachedPtr;
        private int m_InstanceID;

        protected Object()
        {
            m_CachedPtr = (IntPtr)_instanceId;
            m_InstanceID = _instanceId;
        }

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return _instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override string ToString() { return $"{name} ({GetType().FullName})"; }

        // An object made without its constructor (a copy's shell) has no id, and no pointer to clear.
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.Destroyed || (o.m_CachedPtr == IntPtr.Zero && o.m_InstanceID != 0); }

        public static bool operator ==(Object a, Object b)
        {
            var an = IsNull(a);
            var bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) StandInEngine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// Unity refuses to destroy an asset unless allowDestroyingAssets is true; this stub
        /// ignores the flag and destroys any object that is not already null.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object target)
        {
            // Unity keeps only a root GameObject, or a component on one, and warns otherwise; this
            // stub moves the hierarchy's root into the DontDestroyOnLoad scene even when given a
            // child.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.SceneHandle = SceneManagement.Scene.DontDestroyOnLoadHandle;
        }

        internal virtual void DestroyNow() { Destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Instantiate(original, parent, false);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return ObjectCloner.CloneGameObject(go, parent, worldPositionStays);
            if (original is Component c)
            {
                var goCopy = ObjectCloner.CloneGameObject(c.gameObject, parent, worldPositionStays);
                var index = c.gameObject.GetComponents<Component>().ToList().IndexOf(c);
                return goCopy.GetComponents<Component>()[index];
            }

            var clone = ObjectCloner.CloneAsset(original);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return FindObjectsOfType<T>(includeInactive).FirstOrDefault(); }
        public static T FindFirstObjectByType<T>() where T : Object { return FindObjectOfType<T>(); }
        public static T FindAnyObjectByType<T>() where T : Object { return FindObjectOfType<T>(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (go == null || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.Components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }

            return result.ToArray();
        }
    }
}
