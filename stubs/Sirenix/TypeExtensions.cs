// Stand-in for Odin Inspector's Sirenix.Utilities type helpers: a type's attribute of a kind.
using System;
using System.Linq;

namespace Sirenix.Utilities
{
    public static partial class TypeExtensions
    {
        /// <summary>The type's first attribute of that kind, or null.</summary>
        public static T GetCustomAttribute<T>(this Type type, bool inherit = false) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), inherit).Cast<T>().FirstOrDefault();
        }
    }
}
