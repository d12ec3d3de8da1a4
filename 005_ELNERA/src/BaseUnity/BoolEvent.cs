/*
 * Evaluates a configurable set of boolean conditions as a group. BoolEvent combines two sources:
 * serialized BoolEventEntry items and Func<bool> listeners added in code. Each entry uses
 * reflection to call a named parameterless method on a component of a target GameObject, then
 * compares the return value. All, None and Any test the entries first and the listeners second,
 * and stop at the first condition that settles the answer. AssemblyHelper resolves type names and
 * lists candidate method and property names, and ComparisonUtils performs the numeric comparisons
 * that entries rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [Serializable]
    public class BoolEvent
    {
        /// <summary>
        /// Conditions registered from code, kept apart from the serialized Entries and evaluated
        /// after them.
        /// </summary>
        private readonly List<Func<bool>> _functions = new List<Func<bool>>();

        /// <summary>
        /// Must be non-null when All, None or Any runs, because each of their loops reads
        /// Entries.Length.
        /// </summary>
        public BoolEventEntry[] Entries;

        public void AddListener(Func<bool> function)
        {
            _functions.Add(function);
        }
        public void RemoveListener(Func<bool> function)
        {
            // List.Remove drops only the first matching delegate, so a function added twice is
            // still present after one removal.
            _functions.Remove(function);
        }
        public void ClearEntries()
        {
            Entries = new BoolEventEntry[0];
        }

        /// <summary>
        /// True only when every entry and listener returns true, and also true when nothing is
        /// configured. The first false ends the scan, so later conditions are never invoked.
        /// </summary>
        public bool All()
        {
            for (int i = 0; i < Entries.Length; i++)
            {
                if (!Entries[i].Check())
                {
                    return false;
                }
            }

            for (int j = 0; j < _functions.Count; j++)
            {
                if (!_functions[j].Invoke())
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// True when no entry or listener returns true, so an empty event also yields true. The
        /// first true result ends the scan.
        /// </summary>
        public bool None()
        {
            for (int i = 0; i < Entries.Length; i++)
            {
                if (Entries[i].Check())
                {
                    return false;
                }
            }

            for (int j = 0; j < _functions.Count; j++)
            {
                if (_functions[j].Invoke())
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Returns true as soon as one entry or listener returns true; an empty event returns
        /// false.
        /// </summary>
        public bool Any()
        {
            for (int i = 0; i < Entries.Length; i++)
            {
                if (Entries[i].Check())
                {
                    return true;
                }
            }

            for (int j = 0; j < _functions.Count; j++)
            {
                if (_functions[j].Invoke())
                {
                    return true;
                }
            }

            return false;
        }
    }

    [Serializable]
    public class BoolEventEntry
    {
        public GameObject Target;

        public string ComponentTypeName;
        public string FunctionName;

        public TypesForComparison TypeForComparison;
        public NumberComparisonMethod ComparisonMethod;
        public BoolOptions BoolOption;

        public float ValueForComparison;

        public ObjectComparison ObjectComparison;
        public UnityEngine.Object ObjectToCompare;

        /// <summary>
        /// Lazily filled caches. Once they are resolved, later changes to Target, ComponentTypeName
        /// or FunctionName have no effect on this instance.
        /// </summary>
        private Type _type;
        private System.Reflection.MethodInfo _function;
        private object _instance;

        private Type GetComponentType()
        {
            if (_type == null)
            {
                // Searches every loaded assembly through Assembly.GetType, so ComponentTypeName
                // must be the namespace-qualified type name.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                _type = AssemblyHelper.FindType(assemblies, ComponentTypeName);
            }

            return _type;
        }

        private object GetInstance()
        {
            if (_instance == null)
            {
                var type = GetComponentType();
                if (type == null) throw new Exception("Type is Invalid!");
                // GetComponent returns the first component of that type on Target. If there is
                // none, the null result leaves the cache empty and the lookup is repeated on the
                // next call.
                _instance = Target.GetComponent(type);
            }

            return _instance;
        }

        private System.Reflection.MethodInfo GetFunction()
        {
            if (_function == null)
            {
                // Type.GetMethod(string) finds only public methods. It throws
                // AmbiguousMatchException when overloads share the name.
                _function = GetComponentType().GetMethod(FunctionName);
            }

            return _function;
        }

        /// <summary>
        /// Calls the cached method with no arguments and reads the result according to
        /// TypeForComparison. The unboxing casts require an exact return type: an int-returning
        /// method under Float throws InvalidCastException. A TypeForComparison or BoolOption that
        /// no case handles leaves the result false.
        /// </summary>
        public bool Check()
        {
            bool result = false;
            System.Reflection.MethodInfo function = GetFunction();

            switch (TypeForComparison)
            {
                case TypesForComparison.Bool:
                    switch (BoolOption)
                    {
                        case BoolOptions.True:
                            result = (bool)function.Invoke(GetInstance(), null);
                            break;
                        case BoolOptions.False:
                            result = !(bool)function.Invoke(GetInstance(), null);
                            break;
                    }

                    break;
                case TypesForComparison.Float:
                    result = ComparisonUtils.Compare((float)function.Invoke(GetInstance(), null), ValueForComparison,
                        ComparisonMethod);
                    break;
                case TypesForComparison.Int:
                    // The int result widens to float, so Equals uses Mathf.Approximately; for
                    // example, 3 compared with 3.0 counts as equal.
                    result = ComparisonUtils.Compare((int)function.Invoke(GetInstance(), null), ValueForComparison,
                        ComparisonMethod);
                    break;
                case TypesForComparison.Object:
                    // Uses UnityEngine.Object equality, so a destroyed object compares equal to a
                    // null ObjectToCompare.
                    result = (UnityEngine.Object)function.Invoke(GetInstance(), null) == ObjectToCompare;
                    if (ObjectComparison == ObjectComparison.NotEqual) result = !result;
                    break;
            }

            return result;
        }
    }

    public static class AssemblyHelper
    {
        /// <summary>
        /// Returns the first match in array order, or null when no assembly defines the name.
        /// </summary>
        public static Type FindType(System.Reflection.Assembly[] assemblies, string fullTypeName)
        {
            for (int i = 0; i < assemblies.Length; i++)
            {
                Type type = assemblies[i].GetType(fullTypeName);
                if (type != null) return type;
            }

            return null;
        }

        /// <summary>
        /// Lists public parameterless methods whose return type is functionType or derives from it.
        /// The equality test is needed because IsSubclassOf excludes the type itself. GetMethods
        /// also returns property getters, so matching properties appear as get_Name.
        /// </summary>
        public static string[] GetFunctionNames(this Type classType, Type functionType)
        {
            return classType.GetMethods()
                .ToList()
                .Where(m => (m.ReturnType == functionType || m.ReturnType.IsSubclassOf(functionType)) &&
                            m.GetParameters().Length == 0)
                .Select(m => m.Name)
                .ToArray();
        }
        
        /// <summary>
        /// Matches only properties typed exactly bool; nullable bool is excluded.
        /// </summary>
        public static string[] GetBoolPropertyNames(this Type type)
        {
            return type.GetProperties()
                .ToList()
                .Where(m => m.PropertyType == typeof(bool))
                .Select(m => m.Name)
                .ToArray();
        }
    }

    public static class ComparisonOperationExtension
    {
        /// <summary>
        /// The default branch covers BelowOrEqual and any undefined value, and all of them render
        /// as "&lt;=".
        /// </summary>
        public static string GetText(this NumberComparisonMethod operation)
        {
            switch (operation)
            {
                case NumberComparisonMethod.Equals:
                    return "=";
                case NumberComparisonMethod.Different:
                    return "!=";
                case NumberComparisonMethod.Above:
                    return ">";
                case NumberComparisonMethod.Below:
                    return "<";
                case NumberComparisonMethod.AboveOrEqual:
                    return ">=";
                default:
                    return "<=";
            }
        }
    }

    public static class ComparisonUtils
    {
        /// <summary>
        /// Equals and Different use the relative tolerance of Mathf.Approximately, while the
        /// ordered cases compare exactly. A method that no case handles returns false.
        /// </summary>
        public static bool Compare(float f1, float f2, NumberComparisonMethod method)
        {
            bool result = false;
            switch (method)
            {
                case NumberComparisonMethod.Equals:
                    result = Mathf.Approximately(f1, f2);
                    break;
                case NumberComparisonMethod.Different:
                    result = !Mathf.Approximately(f1, f2);
                    break;
                case NumberComparisonMethod.Above:
                    result = f1 > f2;
                    break;
                case NumberComparisonMethod.AboveOrEqual:
                    result = f1 >= f2;
                    break;
                case NumberComparisonMethod.Below:
                    result = f1 < f2;
                    break;
                case NumberComparisonMethod.BelowOrEqual:
                    result = f1 <= f2;
                    break;
            }

            return result;
        }
    }
}
