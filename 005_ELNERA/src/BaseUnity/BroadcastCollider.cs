using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Passes its collider's trigger messages on as events, so that another object (a hand, a
    /// tool) can react to what touches this one.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class BroadcastCollider : MonoBehaviour
    {
        public event Action<Collider> TriggerEnter;
        public event Action<Collider> TriggerStay;
        public event Action<Collider> TriggerExit;

        private Collider _collider;

        public Collider Collider => _collider != null ? _collider : _collider = GetComponent<Collider>();

        private void OnTriggerEnter(Collider other) => TriggerEnter?.Invoke(other);

        private void OnTriggerStay(Collider other) => TriggerStay?.Invoke(other);

        private void OnTriggerExit(Collider other) => TriggerExit?.Invoke(other);
    }
}
