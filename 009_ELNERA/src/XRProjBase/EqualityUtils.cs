/*
 * Decides whether two object graphs hold the same data, recursing through lists, dictionaries and
 * serializable members. DeepEquals is the single entry point: it handles nulls and identity, sends
 * reference-like types to an id comparison, compares quaternions, vectors and floats within
 * MathUtils tolerance, uses Equals for simple types, and otherwise hands collections or members to
 * helpers that call back into DeepEquals for each element. Every type decision is made from obj1
 * alone, and obj2 is cast to match.
 */
using System;
using System.Collections;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class EqualityUtils
    {
        public static bool DeepEquals(object obj1, object obj2)
        {
            // Catches the same instance and two nulls; boxed value types are separate boxes, so
            // two boxed equal numbers fall through to the typed checks below.
            if (obj1 == obj2)
            {
                return true;
            }

            if (obj1 == null || obj2 == null)
            {
                return false;
            }

            var objType = obj1.GetType();

            // Reference-like values are not compared by content: equality means they point at the
            // same asset or prefab object by id.
            if (objType.IsReference())
            {
                return CheckReferencesAreEqual(obj1, obj2);
            }

            if (TryCast<Quaternion>(obj1, obj2, out var quaternion1, out var quaternion2))
            {
                return MathUtils.AlmostEquals(quaternion1, quaternion2);
            }

            if (TryCast<Vector3>(obj1, obj2, out var vector1, out var vector2))
            {
                return MathUtils.AlmostEquals(vector1, vector2);
            }

            // Floats are checked before the simple-type Equals below, so a tiny rounding
            // difference within MathUtils tolerance still counts as equal.
            if (TryCast<float>(obj1, obj2, out var float1, out var float2))
            {
                return MathUtils.AlmostZero(float1 - float2);
            }

            if (!objType.IsComplexType())
            {
                return obj1.Equals(obj2);
            }

            // Collections are compared element by element here rather than by their members.
            if (TryCast<IList>(obj1, obj2, out var list1, out var list2))
            {
                return ListsAreEqual(list1!, list2!);
            }

            if (TryCast<IDictionary>(obj1, obj2, out var dic1, out var dic2))
            {
                return DictionariesAreEqual(dic1!, dic2!);
            }

            return CompareMembers(obj1, obj2);
        }


        /// <summary>
        /// Walks the serializable members of obj1's type, reads the same member from both objects,
        /// and stops at the first pair that DeepEquals rejects; a type with no such members
        /// compares equal.
        /// </summary>
        private static bool CompareMembers(object obj1, object obj2)
        {
            foreach (var member in obj1.GetType().GetSerializableMembers())
            {
                var member1Val = member.GetMemberValue(obj1);
                var member2Val = member.GetMemberValue(obj2);
                if (!DeepEquals(member1Val, member2Val))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool CheckReferencesAreEqual(object obj1, object obj2)
        {
            if (obj1 is IXRAsset)
            {
                return CheckIdsAreEqual<IXRAsset>(obj1, obj2, asset => asset.AssetId);
            }

            // Anything that is not an asset is treated as an XRComponent; obj2 matches when its
            // prefab reference id equals obj1's serialization id, so the test is one-directional
            // and a component without a prefab reference never matches.
            var comp = (XRComponent)obj1;

            return ((XRComponent)obj2).TryGetPrefabReferenceId(out var comp2Id) &&
                   comp2Id == comp.GetSerializationId();
        }

        private static bool CheckIdsAreEqual<T>(object obj1, object obj2, Func<T, string> getId)
        {
            var val1 = (T)obj1;
            var val2 = (T)obj2;

            return getId(val1) == getId(val2);
        }

        /// <summary>
        /// Entries are paired by enumeration position, not looked up by key, so dictionaries
        /// holding the same entries in different orders compare unequal; keys use plain Equals
        /// while values recurse through DeepEquals. The equal Count check keeps the second
        /// enumerator from running out.
        /// </summary>
        private static bool DictionariesAreEqual(IDictionary dic1, IDictionary dic2)
        {
            if (dic1.Count != dic2.Count)
            {
                return false;
            }

            var dic1Enumerator = dic1.GetEnumerator();
            var dic2Enumerator = dic2.GetEnumerator();

            while (dic1Enumerator.MoveNext())
            {
                dic2Enumerator.MoveNext();

                var keyFromDic1 = dic1Enumerator.Key;
                var keyFromDic2 = dic2Enumerator.Key;

                if (!keyFromDic1.Equals(keyFromDic2))
                {
                    return false;
                }

                var valFromDic1 = dic1Enumerator.Value;
                var valFromDic2 = dic2Enumerator.Value;

                if (!DeepEquals(valFromDic1, valFromDic2))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares index by index after a count check; two empty lists are equal.
        /// </summary>
        private static bool ListsAreEqual(IList list1, IList list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }

            for (var i = 0; i < list1.Count; i++)
            {
                var val1 = list1[i];
                var val2 = list2[i];

                if (!DeepEquals(val1, val2))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only obj1 is tested against T and obj2 is then cast directly, so both values must share
        /// the type; a mismatched obj2 makes the cast throw. On a miss both outputs stay default.
        /// </summary>
        private static bool TryCast<T>(object obj1, object obj2, out T t1, out T t2)
        {
            t1 = t2 = default;
            if (obj1 is T cast)
            {
                t1 = cast;
                t2 = (T)obj2;
                return true;
            }

            return false;
        }
    }
}
