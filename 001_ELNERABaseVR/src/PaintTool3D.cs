/*
 * Base for networked paint tools. ToolUpdate runs only on the owning client while the tool is
 * active, and Activate or Deactivate record the state locally and broadcast RPC_SetActive,
 * buffered, so every client, including late joiners, shows or hides the tool.
 */
using ELNERA.BaseNetworking;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public abstract class PaintTool3D : NetworkedBehaviour
    {
        public VRController ActionController;
        public bool IsActive { get; private set; }

        public abstract Paint3DToolId Id { get; }

        public abstract HandState HandClip { get; }

        protected override void Update()
        {
            if (IsOwner && IsActive)
            {
                ToolUpdate();
            }
        }

        protected virtual void ToolUpdate()
        {
        }

        [PunRPC]
        protected abstract void RPC_SetActive(bool active);

        public void Activate()
        {
            SetActive(true);
        }

        public void Deactivate()
        {
            SetActive(false);
        }

        private void SetActive(bool active)
        {
            // IsActive changes only on the caller, so remote copies never run ToolUpdate.
            IsActive = active;
            RPC(nameof(RPC_SetActive), RpcTarget.AllBuffered, active);
        }
    }
}
