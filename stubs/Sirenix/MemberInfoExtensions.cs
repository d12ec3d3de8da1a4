// Stand-in for Odin Inspector's Sirenix.Utilities: reading and writing a field or property through its MemberInfo, and its attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static partial class MemberInfoExtensions
    {
        /// <summary>
        /// The field's type, the property's type, or the method's return type.
        /// </summary>
        public static Type GetReturnType(this MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field: return field.FieldType;
                case PropertyInfo property: return property.PropertyType;
                case MethodInfo method: return method.ReturnType;
                case EventInfo evt: return evt.EventHandlerType;
                default: return null;
            }
        }

        public static object GetMemberValue(this MemberInfo member, object obj)
        {
            switch (member)
            {
                case FieldInfo field: return field.GetValue(obj);
                case PropertyInfo property: return property.GetValue(obj);
                default: throw new ArgumentException($"Can't get the value of {member.Name}: not a field or property.");
            }
        }

        public static void SetMemberValue(this MemberInfo member, object obj, object value)
        {
            switch (member)
            {
                case FieldInfo field:
                    field.SetValue(obj, value);
                    break;
                case PropertyInfo property when property.CanWrite:
                    property.SetValue(obj, value);
                    break;
                default:
                    throw new ArgumentException($"Can't set the value of {member.Name}: not a writable field or property.");
            }
        }

        public static T GetAttribute<T>(this MemberInfo member, bool inherit = false) where T : Attribute
        {
            return member.GetAttributes<T>(inherit).FirstOrDefault();
        }

        public static IEnumerable<T> GetAttributes<T>(this MemberInfo member, bool inherit = false) where T : Attribute
        {
            return member.GetCustomAttributes(typeof(T), inherit).Cast<T>();
        }
    }
}
