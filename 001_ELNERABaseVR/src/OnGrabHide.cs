/*
 * Shows the listed objects only while the object is neither held nor connected. This is rechecked
 * on every grab, release and connection event, and once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(InteractableObject))]
    public class OnGrabHide : MonoBehaviour
    {
        private InteractableObject _obj;

        [SerializeField]
        private List<GameObject> _objects;

        private void Awake()
        {
            _obj = GetComponent<InteractableObject>();
            _obj.OnAddConnection += _ => UpdateState();
            _obj.OnRemoveConnection += _ => UpdateState();
            _obj.OnGrabbed += _ => UpdateState();
            _obj.OnReleased += _ => UpdateState();
            UpdateState();
        }

        private void UpdateState()
        {
            var enabled = !_obj.HasConnections && !_obj.IsGrabbed;
            foreach (var o in _objects)
            {
                o.SetActive(enabled);
            }
        }
    }
}
