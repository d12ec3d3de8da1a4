/*
 * Writes a reflection dump of an object to the Unity console: the type name, then one line per
 * readable property and per field, each as name, tab and the value's ToString text. Enumerable
 * inputs are dumped item by item with a running index instead of as one object. Public,
 * non-public, instance and static members are all included.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace ELNERA.RuntimeUtilities
{
    public static class DumpExtension
    {
        private const string TAB = "\t";
        private const BindingFlags BINDING_FLAGS = BindingFlags.Instance
            | BindingFlags.Public
            | BindingFlags.NonPublic
            | BindingFlags.Static;

        public static void Dump(this object obj)
        {
            Type type = obj.GetType();
            var dump = new StringBuilder();
            dump.AppendLine(type.Name);

            // Any IEnumerable is walked element by element, and each item is dumped by its own
            // runtime type rather than the collection's.
            if (obj is IEnumerable list)
            {
                int i = 0;
                foreach (var item in list)
                {
                    dump.AppendFormat("Index: {0}", i++);
                    Internal_Dump(item, dump);
                }
            }
            else
            {
                Internal_Dump(obj, dump);
            }

            Debug.Log(dump.ToString());
        }

        private static void Internal_Dump(object instance, StringBuilder stringBuilder)
        {
            Internal_Properties(instance, stringBuilder);
            Internal_Fields(instance, stringBuilder);
        }

        private static void Internal_Properties(object instance, StringBuilder stringBuilder)
        {
            var properties = instance.GetType().GetProperties(BINDING_FLAGS);
            foreach (var p in properties)
            {
                // Write-only properties have no getter to call, so they are skipped.
                if (!p.CanRead)
                    continue;
                string n = p.Name;
                // A null value gives null here, and appending null adds nothing, so the line shows
                // only the name and the tab.
                string v = p.GetValue(instance)?.ToString();
                stringBuilder.Append(n);
                stringBuilder.Append(TAB);
                stringBuilder.Append(v);
                stringBuilder.AppendLine();
            }
        }

        private static void Internal_Fields(object instance, StringBuilder stringBuilder)
        {
            var fields = instance.GetType().GetFields(BINDING_FLAGS);
            foreach (var f in fields)
            {
                string n = f.Name;
                string v = f.GetValue(instance)?.ToString();
                stringBuilder.Append(n);
                stringBuilder.Append(TAB);
                stringBuilder.Append(v);
                stringBuilder.AppendLine();
            }
        }
    }
}
