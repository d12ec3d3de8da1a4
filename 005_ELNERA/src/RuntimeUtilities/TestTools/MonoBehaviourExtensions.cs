/*
 * Lets tests run Unity lifecycle methods (Awake, Start, Update, LateUpdate) on a component by
 * hand, finding each by name through reflection, private ones included, and invoking it with no
 * arguments. A missing method is ignored unless throwOnFail is set, and an exception thrown inside
 * the method is rethrown wrapped, with the method, type and instance in its message.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace ELNERA.RuntimeUtilities.TestTools
{
    public static class MonoBehaviourExtensions
    {
        private const string AWAKE = "Awake";
        private const string START = "Start";
        private const string UPDATE = "Update";
        private const string LATE_UPDATE = "LateUpdate";

        public static void InvokeAwakeAndStart<T>(this T t, bool throwOnFail = false) where T : MonoBehaviour
        {
            // Awake runs before Start, in the same order Unity uses.
            t.InvokeAwake(throwOnFail);
            t.InvokeStart(throwOnFail);
        }

        public static void InvokeAwake<T>(this T t, bool throwOnFail) where T : MonoBehaviour
        {
            TryCall(t, AWAKE, throwOnFail);
        }

        public static void InvokeStart<T>(this T t, bool throwOnFail) where T : MonoBehaviour
        {
            TryCall(t, START, throwOnFail);
        }

        public static void InvokeUpdate<T>(this T t, bool throwOnFail) where T : MonoBehaviour
        {
            TryCall(t, UPDATE, throwOnFail);
        }

        public static void InvokeLateUpdate<T>(this T t, bool throwOnFail) where T : MonoBehaviour
        {
            TryCall(t, LATE_UPDATE, throwOnFail);
        }

        private static void TryCall<T>(T t, string methodName, bool throwOnFail) where T : MonoBehaviour
        {
            // With T constrained to MonoBehaviour this uses Unity's null comparison, so a
            // destroyed component also throws here.
            if (t == null)
                throw new NullReferenceException(typeof(T).FullName);

            if (Internal_TryCall(methodName, typeof(T), t))
                return;

            if (throwOnFail)
                throw new NullReferenceException($"Method {methodName} could not be found on type {t.GetType()}");
        }

        private static bool Internal_TryCall(string methodName, Type lookupType, object objInstance)
        {
            if (lookupType == null)
                return false;

            // A private method declared on a base class is not returned for the derived type, so
            // the search starts at typeof(T) and climbs BaseType one level at a time until the
            // method is found or the chain ends in null.
            var awake = lookupType.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (awake == null)
                return Internal_TryCall(methodName, lookupType.BaseType, objInstance);

            try
            {
                awake.Invoke(objInstance, null);
                return true;
            }
            catch (Exception e)
            {
                throw new Exception($"Fail to invoke method \"{methodName}\" from type \"{lookupType}\" on instance \"{objInstance}\"", e);
            }
        }
    }
}
