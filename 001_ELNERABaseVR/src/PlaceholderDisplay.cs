/*
 * Moves a placeholder object between its original parent and TargetParent, and switches its
 * material tweeners between visible and hidden. Show and Hide go to every client as buffered RPCs,
 * so players who join later replay the changes.
 */
using System.Collections.Generic;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Show the equivalent gameobject of the parent in a new place.
    /// This gameobject is synchronized so it'll appear as a ghost for other clients
    /// </summary>
    public class PlaceholderDisplay: NetworkedBehaviour
    {
        public Transform TargetParent;
        
        public List<MaterialTweener> Tweeners = new List<MaterialTweener>();

        [CanBeNull]
        private Transform _parent;
        
        private void Awake()
        {
            // The parent at load is where Hide sends the object back; it may be null.
            _parent = transform.parent;
        }

        public void Show()
        {
            RPC(nameof(RPC_SetVisibility), RpcTarget.AllBuffered, true);
        }
        
        public void Hide()
        {
            RPC(nameof(RPC_SetVisibility), RpcTarget.AllBuffered, false);
        }

        [PunRPC]
        protected virtual void RPC_SetVisibility(bool visible)
        {
            var destination = visible ? TargetParent : _parent;
            var state = visible ? DisplayMode.Visible : DisplayMode.Hidden;
            
            AttachTo(destination);
            
            foreach (var tweener in Tweeners)
                tweener.SetDisplayMode(state);
        }

        private void AttachTo(Transform destination)
        {
            // A null destination leaves the object where it is, though the caller still switches
            // the tweeners.
            if (destination == null)
                return;
            
            transform.parent = destination;
            transform.Zero();
        }
    }
}
