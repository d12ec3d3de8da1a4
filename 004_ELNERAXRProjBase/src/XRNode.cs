using System;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Base of every object that a XR scene is made of.
    /// </summary>
    public class XRNode : XRComponent
    {
        /// <summary>
        /// Creates an empty game object for a node; a null name gives the default name.
        /// </summary>
        public static GameObject New(string name)
        {
            return name == null ? new GameObject() : new GameObject(name);
        }

        public static T New<T>(string name) where T : XRNode
        {
            return (T)New(typeof(T), name ?? typeof(T).Name);
        }

        public static XRNode New(Type type, string name)
        {
            return (XRNode)New(name ?? type.Name).AddComponent(type);
        }
    }
}
