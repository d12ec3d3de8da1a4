using UnityEngine.Events;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Concrete UnityEvents for any argument types, so events need no subclass of their own.
    /// </summary>
    public class GenericEvent<T0> : UnityEvent<T0>
    {
    }

    public class GenericEvent<T0, T1> : UnityEvent<T0, T1>
    {
    }
}
