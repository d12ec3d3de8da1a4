/*
 * Wraps a Unity object, such as a prefab, in its own injectable type.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public class Prefab<T> where T : Object
    {
        public readonly T Value;
        public Prefab(T value)
        {
            Value = value;
        }
    }
}
