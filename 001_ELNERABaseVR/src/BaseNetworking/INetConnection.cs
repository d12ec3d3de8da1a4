using System;
using Photon.Realtime;
using UnityEngine.Events;

namespace ELNERA.BaseNetworking
{
    /// <summary>The connection to the Photon servers, or the offline mode in their place.</summary>
    public interface INetConnection
    {
        bool IsConnected { get; }
        bool IsConnecting { get; }
        bool IsOffline { get; }
        UnityEvent<DisconnectCause> OnDisconnect { get; }

        /// <summary>False when a connection is already being made; the outcome comes through the callbacks.</summary>
        bool Connect(string appId, string region, Action onConnected = null, Action<DisconnectCause> onError = null, string appVersion = null);

        void ConnectOffline();
        void Disconnect();
    }
}
