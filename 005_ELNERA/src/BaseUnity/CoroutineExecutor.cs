/*
 * Provides a single shared instance of this component. It first reuses one already present in the
 * loaded scenes, and only if none is found creates a hidden, unsaved object to host it.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    [Obsolete("Use ICoroutineService instead")]
    public class CoroutineExecutor : MonoBehaviour
    {
        private static CoroutineExecutor _instance;
        public static CoroutineExecutor Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so the
                // lookup runs again after destruction.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<CoroutineExecutor>();
                }
                
                if (_instance == null)
                {
                    _instance = new GameObject("_CoroutineExecutor")
                    {
                        hideFlags = HideFlags.HideAndDontSave
                    }.AddComponent<CoroutineExecutor>();
                }

                return _instance;
            }
        }
    }
}
