/*
 * Ends the presentation when the network connection drops. The disconnect handler is subscribed in
 * Awake and removed in OnDestroy, and any disconnect calls PresentationScene.Exit.
 */
using UnityEngine;

using Zenject;

using ELNERA.BaseNetworking;

using Photon.Pun;
using Photon.Realtime;

namespace ELNERA.XRPlatform
{
    public class PresentationConnection : MonoBehaviour
    {
        private PresentationScene _presentation;
        private INetConnection _connection;

        [Inject]
        public void Constructor(INetConnection connection, PresentationScene presentation)
        {
            _presentation = presentation;
            _connection = connection;
        }

        void Awake()
        {
            _connection.OnDisconnect.AddListener(OnDisconnect);
        }

        void OnDestroy()
        {
            // Unsubscribing here keeps the connection from calling back into a destroyed
            // component.
            _connection.OnDisconnect.RemoveListener(OnDisconnect);
        }

        private void OnApplicationPause(bool pause)
        {
            // From the docs:
            // On some platforms, before the app gets paused, OnDisconnect is called first.
            // (Status Value: DisconnectByClientLogic)
            bool alreadyDisconnected = false;

            if (pause && alreadyDisconnected &&
                !PhotonNetwork.OfflineMode && PhotonNetwork.CurrentRoom.PlayerCount > 1)
            {
                _presentation.Exit();
            }
        }

        /// <summary>
        /// The cause is not inspected, so every disconnect exits, including one the client
        /// requested.
        /// </summary>
        private void OnDisconnect(DisconnectCause cause)
        {
            _presentation.Exit();
        }
    }
}
