using UnityEngine;

namespace ELNERA.BaseUnity.Internal
{
    /// <summary>
    /// The shared coroutine host: a component on its own GameObject, created by the container.
    /// </summary>
    public class CoroutineService : MonoBehaviour, ICoroutineService
    {
    }
}
