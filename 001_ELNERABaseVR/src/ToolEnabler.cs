/*
 * Base for components that turn a Tool on and off through a ToolManager. Once a Photon room is
 * joined, it removes itself unless this client owns the tool.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class ToolEnabler : MonoBehaviour
    {
        public ToolManager Manager;
        public Tool Tool;

        protected virtual void Awake()
        {
            StartCoroutine(WaitForConnection());
        }

        private IEnumerator WaitForConnection()
        {
            // Polls once per frame until the client is in a room, and only then checks ownership.
            while (!PhotonNetwork.InRoom)
            {
                yield return null;
            }

            if (!Tool.IsOwner)
            {
                Destroy(this);
            }
        }

        public void Enable()
        {
            Manager.EnableTool(Tool);
        }

        public void Disable()
        {
            Manager.DisableTool(Tool);
        }
    }
}
