using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ELNERA.BaseUnity
{
    public static class TypeUtils
    {
        /// <summary>
        /// Every type of the loaded assemblies that derives from or implements baseType, not
        /// baseType itself; abstract classes and interfaces only when includeAbstract is set.
        /// </summary>
        public static IEnumerable<Type> GetAllTypes(this Type baseType, bool includeAbstract = false)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(GetLoadableTypes)
                .Where(type => type != baseType && baseType.IsAssignableFrom(type))
                .Where(type => includeAbstract || (!type.IsAbstract && !type.IsInterface))
                .Where(type => !type.ContainsGenericParameters);
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }

        public static T ConvertValue<T>(object value) => (T)value.ConvertValue(typeof(T));

        /// <summary>
        /// Converts a plain value to the type, culture-independent: a long to an int, a string or
        /// number to an enum. Null stays null.
        /// </summary>
        public static object ConvertValue(this object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;

            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                return value is string name
                    ? Enum.Parse(target, name)
                    : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            }

            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
