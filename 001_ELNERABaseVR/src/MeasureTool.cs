/*
 * Places two-point rulers over the network. When the owner activates the tool, a fresh ruler is
 * spawned on all clients with its first handle riding on the tool. Each action press pins the
 * current handle in place and attaches the next one, and the press that pins the last handle
 * releases the ruler into the canvas and starts a new one. All steps go out as buffered RPCs so
 * every client, including late joiners, replays the same sequence in order.
 */
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using Zenject;

namespace ELNERA.BaseVR
{
    public class MeasureTool : PaintTool3D
    {
        [SerializeField] private Texture2D _controllerIcon;

        [Inject] private Ruler3DPool _rulerPool;
        [Inject] private PaintCanvas3D _canvas;

        private Ruler3D _ruler;

        public override Paint3DToolId Id => Paint3DToolId.MEASURE;

        public override HandState HandClip => HandState.ControllerGrip;

        protected override void ToolUpdate()
        {
            if (ActionController.GetButton(ButtonId.Action).Down)
            {
                LocalAddPoint();
            }
        }

        private void LocalAddPoint()
        {
            // Read before RPC_AddPoint runs, since that call attaches a new handle and changes
            // what IsLastHandle reports; with two handles, the first press pins handle 0 and the
            // second completes the ruler.
            bool completed = _ruler.IsLastHandle;

            RPC(nameof(RPC_AddPoint), RpcTarget.AllBuffered);

            if (completed)
            {
                RPC(nameof(RPC_ReleaseRuler), RpcTarget.AllBuffered);
                GetNewRuler();
            }
        }

        private void GetNewRuler()
        {
            string id = GuidUtils.NewGuid();
            RPC(nameof(RPC_GetNewRuler), RpcTarget.AllBuffered, id);
        }

        [PunRPC]
        private void RPC_GetNewRuler(string id)
        {
            _ruler = _rulerPool.Spawn();
            _ruler.Id = id;
            GetNewHandle();
        }

        private void GetNewHandle()
        {
            var handle= _ruler.GetNewHandle();
            handle.Parent = transform;
            handle.transform.Zero();
        }

        [PunRPC]
        private void RPC_AddPoint()
        {
            _ruler.GetCurrentHandle().Parent = null;

            if (!_ruler.IsLastHandle)
            {
                GetNewHandle();
            }
        }

        [PunRPC]
        private void RPC_ReleaseRuler()
        {
            _ruler.Release();
            _canvas.AddObject(_ruler);
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            if (active)
            {
                if (IsOwner)
                    GetNewRuler();
                ActionController.HandModel.SetControllerIcon(_controllerIcon);
            }
            else
            {
                // Only the ruler currently in progress is returned to the pool; completed rulers
                // stay in the canvas.
                if (_ruler != null)
                    _rulerPool.Dispose(_ruler);
            }
        }
    }
}
