/*
 * Shares an image with everyone in the networked room: the sender picks a free snapshot id and
 * JPEG-encodes the texture, then every client, the sender included, decodes it, stores it under
 * that id and plays it on the canvas screen.
 */
using UnityEngine;

using ELNERA.BaseNetworking;
using ELNERA.BaseVR;
using Photon.Pun;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class NetScreenshot : NetworkedBehaviour
    {
        private SnapshotMediaSource _snapshots;
        private CanvasScreen _screen;

        [Inject]
        public void Constructor(CanvasScreen screen, MediaManager manager)
        {
            _screen = screen;
            _snapshots = (SnapshotMediaSource)manager.GetMediaSource(SnapshotMediaSource.ID);
        }

        public void SendScreenshot(Texture2D image)
        {
            string id = _snapshots.GetAvailableId();
            byte[] imgData = image.EncodeToJPG();
            RPC("RPC_Screenshot", RpcTarget.All, id, imgData);
        }

        [PunRPC]
        private void RPC_Screenshot(string id, byte[] data)
        {
            // LoadImage resizes the texture to the decoded image, so the initial 1x1 size does not
            // matter.
            Texture2D img = new Texture2D(1, 1);
            img.LoadImage(data);
            img.Apply();

            _snapshots.AddSnapshot(id, img);
            _screen.PlayMedia(_snapshots.Id, id);
        }
    }
}
