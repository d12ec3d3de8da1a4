/*
 * Base for networked hand tools. Ownership decides who drives a tool, and both the enabled flag
 * and activation are sent as buffered RPCs so every client, late joiners included, applies the
 * same state. Subclasses implement RPC_SetActive for the visible switch and ToolUpdate for
 * per-frame input, which runs only on the owner while active.
 */
using System;
using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// <para>
    /// Object that is an instance of the tool
    /// </para>
    /// </summary>
    public abstract class Tool : NetworkedBehaviour, IEquatable<Tool>, IComparable<Tool>
    {
        private VRController _controller;
        public VRController Controller
        {
            get
            {
                if (_controller == null)
                {
                    // Found lazily in the parent hierarchy; ToolManager may also assign it
                    // directly.
                    _controller = GetComponentInParent<VRController>();
                }
                return _controller;
            }
            set => _controller = value;
        }
        public VRHandModel Hand => Controller.HandModel;

        public event Action<bool> OnEnabled;
        
        public string Id = "tool_id";
        public uint Priority;
        public bool ParentToHandModel;

        public VRHandClipSource HandClipSource { get; } = new VRHandClipSource();

        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            // The getter returns the local field, which changes only when RPC_SetIsEnabled runs.
            set => RPC(nameof(RPC_SetIsEnabled), RpcTarget.AllBuffered, value);
        }

        public bool IsActive { get; private set; }

        protected override void Start()
        {
            Controller = GetComponentInParent<VRController>();
            
            base.Start();

            if (IsOwner)
            {
                // The owner sends an inactive state at start, so tools begin inactive on every
                // client.
                Deactivate();
            }

            if (ParentToHandModel)
            {
                transform.parent = Hand.transform;
            }
        }

        public void Activate()
        {
            if (!IsOwner) return;

            // IsActive is set only here, on the owner; other clients keep false and never run
            // ToolUpdate.
            IsActive = true;
            RPC(nameof(RPC_SetActive), RpcTarget.AllBuffered, true);
        }

        public void Deactivate()
        {
            if (!IsOwner) return;

            IsActive = false;
            RPC(nameof(RPC_SetActive), RpcTarget.AllBuffered, false);
        }

        /// <summary>
        /// Place this rpc in all tools so we can distinguwish versions at runtime
        /// </summary>
        protected abstract void RPC_SetActive(bool active);
        
        [PunRPC]
        protected void RPC_SetIsEnabled(bool isEnabled)
        {
            // OnEnabled fires only on an actual change, so repeated or buffered calls with the
            // same value stay silent.
            if (_isEnabled != isEnabled)
            {
                _isEnabled = isEnabled;
                OnEnabled?.Invoke(isEnabled);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (IsOwner && IsActive)
            {
                ToolUpdate();
            }
        }

        protected virtual void ToolUpdate()
        {
        }

        public bool Equals(Tool other)
        {
            if (other == null) return false;
            // Equality is by Id, so List.Contains and Remove treat two tools with the same Id as
            // one.
            return Id.Equals(other.Id);
        }

        public int CompareTo(Tool other)
        {
            // Compares by ascending Priority, so sorting puts the lowest Priority value first.
            return Priority.CompareTo(other.Priority);
        }
    }
}
