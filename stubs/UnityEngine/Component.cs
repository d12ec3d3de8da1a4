// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject, the
// enabled flag, and MonoBehaviour's coroutines and Invoke (run by StandInEngine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        private GameObject _gameObject;
        internal bool Awoken;
        internal bool Started;

        internal virtual void Attach(GameObject go) { _gameObject = go; }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return _gameObject.TryGetComponent(out component); }
        public bool TryGetComponent(Type type, out Component component) { return _gameObject.TryGetComponent(type, out component); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { _gameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _gameObject.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { _gameObject.GetComponentsInChildren(results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) { return _gameObject.GetComponentInParent(type, includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, value, options); }

        internal override void DestroyNow()
        {
            if (Destroyed || _gameObject == null) return;
            // Destroying a Transform here destroys its whole GameObject, while Unity refuses with
            // an error and destroys nothing.
            if (this is Transform) { _gameObject.DestroyNow(); return; }
            StandInEngine.DestroyComponent(this, _gameObject.activeInHierarchy);
        }
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && Awoken) StandInEngine.OnEnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy && !Destroyed;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabled) { Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!"); return null; }
            return StandInEngine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return StartCoroutine((IEnumerator)LifecycleMethods.Invoke(this, methodName, value));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stopped = true; }
        public void StopCoroutine(IEnumerator routine) { StandInEngine.StopCoroutines(this, c => c.Routine == routine); }
        public void StopCoroutine(string methodName) { StandInEngine.StopCoroutines(this, c => c.MethodName == methodName); }
        public void StopAllCoroutines() { StandInEngine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { StandInEngine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { StandInEngine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { StandInEngine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { StandInEngine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return StandInEngine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return StandInEngine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
