/*
 * Scene-selection panel that lists the hotspots of the selected scene and teleports the local
 * player to the one clicked. When the teleport-all toggle is on, it then asks the
 * MeetingController to teleport the others, spaced or not according to the second toggle. The same
 * toggle switches the canvas group's interactivity.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class LocationPanel : SceneSelectionComponent
    {
        [Inject] MeetingController _remoteActions;
        [SerializeField] HotspotList _hotspotList = default;
        [SerializeField] private Toggle _teleportAll = default;
        [SerializeField] private Toggle _spaced = default;
        [SerializeField] private CanvasGroup _canvasGroup = default;

        protected override void Awake()
        {
            base.Awake();
            _hotspotList.OnClick += TeleportTo;
            _teleportAll.onValueChanged.AddListener(TeleportAllToogleChanged);
        }

        private void TeleportAllToogleChanged(bool isOn)
        {
            _canvasGroup.interactable = isOn;
        }
        
        /// <summary>
        /// Rebuilds the list from scratch for each scene, keying every entry by its hotspot's
        /// instance ID.
        /// </summary>
        protected override void SetScene(XRScene scene)
        {
            _hotspotList.Clear();
            var hotspots = scene.GetObjects<Hotspot>(false);
            foreach (var hotspot in hotspots) {
                _hotspotList.AddItem(hotspot.GetInstanceID(), hotspot);
            }
        }

        /// <summary>
        /// async void, so an exception from the teleport does not reach the click handler. The
        /// remote teleport is requested only after the local teleport completes.
        /// </summary>
        private async void TeleportTo(Hotspot hotspot)
        {
            await PlayerController.Owner.DoTeleport(hotspot.GetPosition(),
                hotspot.GetRotation(),
                hotspot.Mode,
                hotspot.FocusDistance);
            if (!_teleportAll.isOn) return;
            _remoteActions.RemoteTeleport(null, _spaced.isOn);
        }
    }
}
