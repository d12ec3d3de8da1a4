/*
 * Wraps PhotonNetwork behind INetConnection and registers itself as a Photon callback target so
 * that Photon reports connection results to it. Connect stores one-shot success and error
 * callbacks and raises IsConnecting. OnConnectedToMaster or OnDisconnected then clears that state
 * and calls at most one of the two callbacks. OnDisconnect is raised on every disconnect, whether
 * or not a connect was pending.
 */
using System;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.Events;

namespace ELNERA.BaseNetworking.Internal
{
    /// <summary>
    /// INetConnection over PhotonNetwork: connects with the app id and region given, or goes
    /// offline, and reports a lost or refused connection through OnDisconnect.
    /// </summary>
    public class NetConnection : INetConnection, IConnectionCallbacks
    {
        private Action _onConnected;
        private Action<DisconnectCause> _onError;

        public NetConnection()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public bool IsConnected => PhotonNetwork.IsConnected;
        public bool IsConnecting { get; private set; }
        public bool IsOffline => PhotonNetwork.OfflineMode;
        public UnityEvent<DisconnectCause> OnDisconnect { get; } = new GenericEvent<DisconnectCause>();

        public bool Connect(string appId, string region, Action onConnected = null, Action<DisconnectCause> onError = null, string appVersion = null)
        {
            // A second call while one is pending is refused, so it cannot overwrite the callbacks
            // of the first.
            if (IsConnecting) return false;
            // Leaving the offline mode first: PUN refuses to connect while it is on.
            PhotonNetwork.OfflineMode = false;
            _onConnected = onConnected;
            _onError = onError;
            IsConnecting = true;
            var settings = new AppSettings { AppIdRealtime = appId, FixedRegion = region, AppVersion = appVersion };
            // If ConnectUsingSettings refuses at once, no Photon callback follows, so IsConnecting
            // is reset here and false is returned.
            if (PhotonNetwork.ConnectUsingSettings(settings)) return true;
            IsConnecting = false;
            return false;
        }

        public void ConnectOffline()
        {
            if (PhotonNetwork.IsConnected && !PhotonNetwork.OfflineMode) PhotonNetwork.Disconnect();
            PhotonNetwork.OfflineMode = true;
        }

        public void Disconnect()
        {
            PhotonNetwork.Disconnect();
        }

        public void OnConnectedToMaster()
        {
            IsConnecting = false;
            // Both callbacks are cleared before the call, so a callback that calls Connect again
            // installs new ones that are not wiped afterwards.
            var callback = _onConnected;
            _onConnected = null;
            _onError = null;
            callback?.Invoke();
        }

        public void OnDisconnected(DisconnectCause cause)
        {
            var wasConnecting = IsConnecting;
            IsConnecting = false;
            var callback = _onError;
            _onConnected = null;
            _onError = null;
            // onError only answers a pending Connect; a drop after connecting reaches listeners
            // only through OnDisconnect.
            if (wasConnecting) callback?.Invoke(cause);
            OnDisconnect.Invoke(cause);
        }
    }
}
