using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Lets a selectable (a slider, a scrollbar) keep the moves it handles itself: Move is true for
    /// the moves that Check accepts, which are then not used for navigation.
    /// </summary>
    [RequireComponent(typeof(Selectable))]
    public abstract class CustomSelectableMove<T> : MonoBehaviour, ICustomMove where T : Selectable
    {
        private T _target;

        public T Target => _target != null ? _target : _target = GetComponent<T>();

        public bool Move(AxisEventData data) => Check(data);

        protected abstract bool Check(AxisEventData data);
    }
}
