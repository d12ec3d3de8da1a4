using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ELNERA.BaseNetworking
{
    /// <summary>
    /// Base of every networked script: it reaches the object's PhotonView, sends RPCs through it,
    /// tells whether this client owns the object, calls NetworkStart once the client is in a
    /// room with its message queue running, and shares its synced values through the view's stream.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public abstract class NetworkedBehaviour : MonoBehaviour, IPunObservable
    {
        /// <summary>Behaviours that replicate state for this object (for example its NetworkedTransform).</summary>
        public List<MonoBehaviour> ReplicatorBehaviours;

        [SerializeField] private bool _cacheOwnership = true;

        private PhotonView _netView;
        private bool? _cachedIsOwner;
        private readonly List<IInterpolation> _interpolations = new List<IInterpolation>();
        private readonly List<(Func<object> Read, Action<object> Write)> _synced = new List<(Func<object>, Action<object>)>();

        /// <summary>When set, ownership is read once at NetworkStart; objects whose owner changes clear it.</summary>
        public bool CacheOwnership
        {
            get => _cacheOwnership;
            set
            {
                _cacheOwnership = value;
                _cachedIsOwner = null;
            }
        }

        public PhotonView NetView
        {
            get
            {
                if (_netView == null) _netView = GetComponent<PhotonView>();
                return _netView;
            }
        }

        public bool IsOwner
        {
            get
            {
                if (_cacheOwnership && _cachedIsOwner.HasValue) return _cachedIsOwner.Value;
                return NetView.IsMine;
            }
        }

        /// <summary>The player owning the object; for a scene object, the one controlling it.</summary>
        public Player OwnerPlayer => NetView.Owner ?? NetView.Controller;

        public bool IsNetworkStarted { get; private set; }

        /// <summary>Raised after NetworkStart, for other scripts that wait for the network.</summary>
        public event Action OnNetStart;

        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void Start()
        {
            if (!NetView.ObservedComponents.Contains(this)) NetView.ObservedComponents.Add(this);
            StartCoroutine(NetworkStartRoutine());
        }

        /// <summary>Other clients play the smoothed shared values back.</summary>
        protected virtual void Update()
        {
            if (_interpolations.Count == 0 || IsOwner) return;
            foreach (var interpolation in _interpolations) interpolation.Update(Time.time);
        }

        protected virtual void FixedUpdate() { }

        /// <summary>Called by the editor when the component is added; makes sure the object has a view.</summary>
        protected virtual void Reset()
        {
            if (GetComponent<PhotonView>() == null) gameObject.AddComponent<PhotonView>();
        }

        /// <summary>Called once, when the client is in a room and receives messages.</summary>
        protected virtual void NetworkStart()
        {
            if (_cacheOwnership) _cachedIsOwner = NetView.IsMine;
        }

        private IEnumerator NetworkStartRoutine()
        {
            while (!PhotonNetwork.InRoom || !PhotonNetwork.IsMessageQueueRunning) yield return null;
            IsNetworkStarted = true;
            NetworkStart();
            OnNetStart?.Invoke();
        }

        /// <summary>
        /// Shares a value: the owner's value (read with the getter) is sent at each serialization
        /// and the other clients write it with the setter.
        /// </summary>
        protected void Sync<T>(Func<T> getter, Action<T> setter)
        {
            _synced.Add((() => getter(), value => setter((T)value)));
        }

        /// <summary>Shares a value that the other clients smooth between the samples they receive.</summary>
        protected void SyncInterpolatable(IInterpolation interpolation)
        {
            _interpolations.Add(interpolation);
            _synced.Add((interpolation.Read, value => interpolation.Receive(value, Time.time)));
        }

        /// <summary>The values this object shares, as the owner reads them now.</summary>
        public object[] ReadSyncedValues()
        {
            var values = new object[_synced.Count];
            for (var i = 0; i < values.Length; i++) values[i] = _synced[i].Read();
            return values;
        }

        /// <summary>Applies values received from the owner; the owner keeps its own.</summary>
        public void WriteSyncedValues(object[] values)
        {
            if (IsOwner) return;
            for (var i = 0; i < values.Length && i < _synced.Count; i++) _synced[i].Write(values[i]);
        }

        /// <summary>The owner writes its synced values each time the room serializes; the others read and apply them.</summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.IsWriting) stream.SendNext(ReadSyncedValues());
            else WriteSyncedValues((object[])stream.ReceiveNext());
        }

        /// <summary>Sends the RPC, without parameters, to every client in the room, this one included.</summary>
        public void RPC(string methodName)
        {
            RPC(methodName, RpcTarget.All);
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            NetView.RPC(methodName, target, parameters);
        }

        public void RPC(string methodName, Player target, params object[] parameters)
        {
            NetView.RPC(methodName, target, parameters);
        }

        /// <summary>Sends the RPC to the player owning (or controlling) the object.</summary>
        public void RPCToOwner(string methodName, params object[] parameters)
        {
            var owner = OwnerPlayer;
            if (owner != null) NetView.RPC(methodName, owner, parameters);
            else NetView.RPC(methodName, RpcTarget.MasterClient, parameters);
        }

        public void RequestOwnership()
        {
            if (!NetView.IsMine) NetView.RequestOwnership();
        }

        /// <summary>Waits, a frame at a time, until this client owns the object.</summary>
        public IEnumerator WaitUntilIsOwner()
        {
            while (!NetView.IsMine) yield return null;
        }

        public void AssertIsOwner()
        {
            if (!IsOwner)
                throw new InvalidOperationException($"{GetType().Name} on '{name}' can only be changed by its owner.");
        }
    }
}
