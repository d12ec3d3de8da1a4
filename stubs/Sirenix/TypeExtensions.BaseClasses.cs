// Stand-in for Odin Inspector's Sirenix.Utilities TypeExtensions.GetBaseClasses: a type's base classes.
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static partial class TypeExtensions
    {
        /// <summary>The base classes from the nearest up to object, the type first when includeSelf is set.</summary>
        public static IEnumerable<Type> GetBaseClasses(this Type type, bool includeSelf = false)
        {
            for (var t = includeSelf ? type : type.BaseType; t != null; t = t.BaseType) yield return t;
        }
    }
}
