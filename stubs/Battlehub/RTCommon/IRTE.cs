// Stand-in for Battlehub RTCommon's runtime editor (IRTE) and its service locator (IOC): one
// runtime editor per process, holding the tool settings; the stand-in reset makes a fresh one.
using System;
using System.Collections.Generic;

namespace Battlehub.RTCommon
{
    public interface IRTE
    {
        RuntimeTools Tools { get; }
    }

    public class RTE : IRTE
    {
        public RuntimeTools Tools { get; } = new RuntimeTools();
    }

    public static class IOC
    {
        private static readonly Dictionary<Type, object> Registered = new Dictionary<Type, object>();

        public static void Register<T>(T instance) where T : class => Registered[typeof(T)] = instance;

        /// <summary>The registered instance; the runtime editor is created at its first use.</summary>
        public static T Resolve<T>() where T : class
        {
            if (!Registered.TryGetValue(typeof(T), out var instance) && typeof(T) == typeof(IRTE))
                Registered[typeof(T)] = instance = new RTE();
            return (T)instance;
        }

        public static void Reset() => Registered.Clear();
    }
}
