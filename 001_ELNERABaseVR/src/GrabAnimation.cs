/*
 * Sets an Animator bool, named by _propertyName, that is true while the InteractableObject on the
 * same object is grabbed or has connections. It is refreshed on each grab, release and connection
 * change, and once in Awake.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(InteractableObject))]
    [RequireComponent(typeof(Animator))]
    public class GrabAnimation : MonoBehaviour
    {
        [SerializeField] private string _propertyName = "IsGrabbed";

        private InteractableObject _obj;

        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _obj = GetComponent<InteractableObject>();
            _obj.OnAddConnection += _ => { UpdateState(); };
            _obj.OnRemoveConnection += _ => { UpdateState(); };
            _obj.OnGrabbed += _ => { UpdateState(); };
            _obj.OnReleased += _ => { UpdateState(); };
            UpdateState();
        }

        private void UpdateState()
        {
            bool state = _obj.HasConnections || _obj.IsGrabbed;
            _animator.SetBool(_propertyName, state);
        }
    }
}
