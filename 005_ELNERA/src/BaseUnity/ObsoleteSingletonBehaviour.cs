/*
 * Re-exposes the inherited Instance marked Obsolete, so code that reads it through this type gets
 * compiler warnings.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseUnity {
    public class ObsoleteSingletonBehaviour<T> : SingletonBehaviour<T> where T : MonoBehaviour {

        [Obsolete("This Singleton is obsolete and will be replaced by injection method soon.")]
        public new static T Instance => SingletonBehaviour<T>.Instance;
    }
}
