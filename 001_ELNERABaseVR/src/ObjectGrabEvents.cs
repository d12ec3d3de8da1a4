/*
 * Turns grab and connection changes into grab and release UnityEvents for the state "held and not
 * connected". Grabbing an unconnected object fires grab. Connecting it while held fires release,
 * and disconnecting while held fires grab again. The source events are raised after
 * InteractableObject has updated its state, so each check sees the new values.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(InteractableObject))]
    public class ObjectGrabEvents : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _onGrab;
        [SerializeField]
        private UnityEvent _onRelease;

        private InteractableObject _obj;

        private void Awake()
        {
            _obj = GetComponent<InteractableObject>();
            _obj.OnGrabbed += _ => OnGrabbed();
            _obj.OnReleased += _ => OnReleased();
            _obj.OnAddConnection += _ => OnAddConnection();
            _obj.OnRemoveConnection += _ => OnRemoveConnection();
        }

        private void OnGrabbed()
        {
            if (!_obj.HasConnections)
            {
                _onGrab.Invoke();
            }
        }

        private void OnReleased()
        {
            if (!_obj.HasConnections)
            {
                _onRelease.Invoke();
            }
        }

        private void OnAddConnection()
        {
            if (_obj.IsGrabbed)
            {
                _onRelease.Invoke();
            }
        }

        private void OnRemoveConnection()
        {
            if (_obj.IsGrabbed)
            {
                _onGrab.Invoke();
            }
        }
    }
}
