// Stand-in for Unity's Instantiate copy: copies a GameObject hierarchy with its components' stored
// fields, pointing references inside the copy at the copy; copies assets field by field.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        public static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CreateTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) UnitySerialization.CopyFields(from, pair.Value, map);
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).SetEnabledSilently(b.enabled);
            }

            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            copy.SetActiveSilently(original.activeSelf);
            if (copy.activeInHierarchy) StandInEngine.Awaken(copy.GetComponentsInChildren<Component>(false).ToList());
            return copy;
        }

        private static GameObject CreateTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform) { layer = original.layer, tag = original.tag, hideFlags = original.hideFlags };
            copy.SetActiveSilently(false);
            map[original] = copy;
            CopyTransform(original.transform, copy.transform);
            map[original.transform] = copy.transform;
            foreach (var c in original.Components.Skip(1).Where(c => !c.Destroyed))
            {
                var cc = (Component)UnitySerialization.CreateUninitialized(c.GetType());
                cc.Attach(copy);
                copy.Components.Add(cc);
                map[c] = cc;
            }

            foreach (var child in original.transform.Children)
            {
                var childCopy = CreateTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                CopyTransform(child, childCopy.transform);
                childCopy.SetActiveSilently(child.gameObject.activeSelf);
            }

            return copy;
        }

        private static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
                rt.pivot = rf.pivot;
                rt.sizeDelta = rf.sizeDelta;
            }
        }

        public static Object CloneAsset(Object original)
        {
            var copy = (Object)UnitySerialization.CreateUninitialized(original.GetType());
            UnitySerialization.CopyFields(original, copy, null);
            StandInEngine.Assets.Add(copy);
            if (copy is ScriptableObject so) so.RunEnable();
            return copy;
        }
    }

    public sealed partial class GameObject
    {
        internal void SetActiveSilently(bool value) { _activeSelf = value; }
    }

    public partial class Behaviour
    {
        internal void SetEnabledSilently(bool value) { _enabled = value; }
    }
}
