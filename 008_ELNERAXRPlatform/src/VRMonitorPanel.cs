/*
 * Monitor panel that lists the remote tools named in Tools; selecting one asks the
 * MeetingController to enable or disable that tool for the local player. Once the local player
 * exists, the panel also mirrors tool status changes back into the list.
 */
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class VRMonitorPanel : MonoBehaviour
    {
        public CPToolList ToolList;
        private RemoteToolEnabler _enabler;
        [Inject] private MeetingController _remoteActions;

        public string[] Tools = { "user_menu", "teleporter", "laser", "snapshot", "paint3d" };

        private void Awake()
        {
            foreach (var tool in Tools) {
                ToolList.AddItem(tool, ToolSelected);
            }
        }

        private void Update()
        {
            // Polls every frame until the local player exists, then subscribes once; after
            // _enabler is set, the polling stops.
            if (_enabler == null && PlayerController.Owner != null) GetEnabler();
        }

        private void ToolSelected(string toolId, bool selected)
        {
            _remoteActions.EnableTool(PlayerController.Owner, toolId, selected);
        }

        private void GetEnabler()
        {
            // GetComponent returns null when the player has no RemoteToolEnabler, and the
            // AddListener call on the next line then throws a NullReferenceException.
            _enabler = PlayerController.Owner.GetComponent<RemoteToolEnabler>();
            _enabler.OnToolChangeStatus.AddListener(ChangeStatus);

        }

        private void ChangeStatus(string id, bool status)
        {
            ToolList.GetItem(id).SetSelected(status);
        }
    }
}
