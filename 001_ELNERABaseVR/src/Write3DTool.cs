/*
 * Switches between paint tools by id. Awake indexes the Tools array by each tool's Id and sets the
 * hand clip from the current tool. SetTool deactivates the old tool and activates the new one only
 * while this tool is active, and owner-side activation is forwarded to whichever tool is current.
 * Clear asks every client to empty its canvas of objects not in use.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Photon.Pun;

namespace ELNERA.BaseVR
{
    public class Write3DTool : Tool
    {
        private int _toolId;
        private readonly Dictionary<int, PaintTool3D> _toolsDictionary = new Dictionary<int, PaintTool3D>();
        public PaintTool3D[] Tools;

        private void Awake()
        {
            foreach (var tool in Tools)
            {
                // Two tools with the same Id make Dictionary.Add throw.
                _toolsDictionary.Add((int)tool.Id, tool);
            }

            // _toolId starts at 0, so a tool whose Id value is 0 must be present in Tools.
            HandClipSource.StateEnum = _toolsDictionary[_toolId].HandClip;
        }

        public T GetTool<T>(Paint3DToolId id) where T : PaintTool3D
        {
            return (T)GetTool(id);
        }

        public PaintTool3D GetTool(Paint3DToolId id)
        {
            return _toolsDictionary[(int)id];
        }

        public void SetTool(Paint3DToolId tid)
        {
            int tool = (int)tid;

            if (tool == _toolId)
                return;

            var oldTool = _toolsDictionary[_toolId];

            oldTool.Deactivate();

            var newTool = _toolsDictionary[tool];
            HandClipSource.StateEnum = newTool.HandClip;

            if (IsActive)
                newTool.Activate();

            _toolId = tool;
        }

        public void Clear()
        {
            RPC(nameof(RPC_Clear), RpcTarget.All);
        }

        [PunRPC]
        private void RPC_Clear()
        {
            SingletonBehaviour<PaintCanvas3D>.Instance.Clear();
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            if (IsOwner)
            {
                var tool = _toolsDictionary[_toolId];

                if (active)
                    tool.Activate();
                else
                    tool.Deactivate();
            }
        }
    }
}
