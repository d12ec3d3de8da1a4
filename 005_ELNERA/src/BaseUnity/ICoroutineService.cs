using System.Collections;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours themselves.
    /// </summary>
    public interface ICoroutineService
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
