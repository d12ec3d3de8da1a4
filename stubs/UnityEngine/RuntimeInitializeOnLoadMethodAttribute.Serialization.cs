// Stand-in for Unity's start-up calls: Unity runs every static method marked [RuntimeInitializeOnLoadMethod]
// once when the player starts, at the stage its load type names. The host (or a test) calls InvokeAll for
// BeforeSceneLoad before the first scene and for AfterSceneLoad after it.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class RuntimeInitializeOnLoadMethodAttribute
    {
        public static void InvokeAll(RuntimeInitializeLoadType loadType)
        {
            var engine = typeof(RuntimeInitializeOnLoadMethodAttribute).Assembly;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name));
            foreach (var type in assemblies.SelectMany(GetTypes))
            {
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == loadType && method.GetParameters().Length == 0)
                    {
                        method.Invoke(null, null);
                    }
                }
            }
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
