/*
 * Reads go straight to the sibling XRLayerManager. SetFlags and ToggleCutPlane send an RPC to all
 * clients, the caller included, and each client applies the change to its own manager.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseNetworking;
using ELNERA.XRProjBase;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// The presentation's access to a scene's <see cref="XRLayerManager"/>: layer flags and the cut
    /// plane set through it change on every client in the room.
    /// </summary>
    [RequireComponent(typeof(XRLayerManager))]
    public class NetLayerManager : NetworkedBehaviour, IXRLayerManager
    {
        private XRLayerManager _manager;

        /// <summary>
        /// The manager is fetched on first use and cached. Unity's null check fetches it again if
        /// the cached one was destroyed.
        /// </summary>
        private XRLayerManager Manager => _manager != null ? _manager : _manager = GetComponent<XRLayerManager>();

        /// <summary>
        /// Handlers are added on the underlying manager, so they fire on each client when its flags
        /// change.
        /// </summary>
        public event Action<XRLayer> OnUpdateLayerFlags
        {
            add => Manager.OnUpdateLayerFlags += value;
            remove => Manager.OnUpdateLayerFlags -= value;
        }

        public IReadOnlyList<XRLayer> Layers => Manager.Layers;

        public CutPlane CutPlane => Manager.CutPlane;

        public XRLayer GetLayer(string id) => Manager.GetLayer(id);

        public void SetFlags(string layerId, XRLayerFlag flags)
        {
            // The flags travel as an int and are cast back in RPC_SetFlags.
            RPC(nameof(RPC_SetFlags), RpcTarget.All, layerId, (int)flags);
        }

        public void ToggleCutPlane(bool on)
        {
            RPC(nameof(RPC_ToggleCutPlane), RpcTarget.All, on);
        }

        [PunRPC]
        private void RPC_SetFlags(string layerId, int flags)
        {
            Manager.SetFlags(layerId, (XRLayerFlag)flags);
        }

        [PunRPC]
        private void RPC_ToggleCutPlane(bool on)
        {
            // In a scene without a cut plane the toggle does nothing.
            if (CutPlane != null)
                CutPlane.IsActive = on;
        }
    }
}
