// Stand-in for Unity's message calls: finds and calls Awake, Start, Update and the other messages by
// name, as Unity does, and orders scripts by [DefaultExecutionOrder].
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class LifecycleMethods
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (Cache.TryGetValue((type, name), out var method)) return method;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsAbstract || m.GetParameters().Length > 1 || m.ContainsGenericParameters) continue;
                    method = m;
                    break;
                }

                if (method != null) break;
            }

            Cache[(type, name)] = method;
            return method;
        }

        /// <summary>Calls the message if the script has it; an exception is logged, as Unity does.</summary>
        public static object Invoke(Component target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        public static int ExecutionOrder(Type type)
        {
            var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
            return attr?.order ?? 0;
        }
    }
}
