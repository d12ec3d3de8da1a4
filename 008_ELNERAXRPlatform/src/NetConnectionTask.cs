/*
 * Connects to Photon with the injected app ID, region and version, or starts offline mode, and
 * completes once the connection reports connected. Any error becomes a PresentationTaskException
 * named after its DisconnectCause, and Undo disconnects and waits until the connection is down.
 */
using System;
using ELNERA.BaseNetworking;
using Cysharp.Threading.Tasks;
using Photon.Pun;
using Photon.Realtime;
using Zenject;

namespace ELNERA.XRPlatform
{
	public class NetConnectionTask : IPresentationTask
	{
		readonly string _appId;
		readonly string _region;
		readonly string _appVersion;
		readonly bool _offline;
		const int NET_SEND_RATE = 10;

		readonly INetConnection _connection;

		public PresentationTaskId Id => PresentationTaskId.Connection;
		public bool RetryOnError => true;

		[Inject]
		public NetConnectionTask(INetConnection netConnection, string appId, string region, string appVersion,
			bool offline)
		{
			_appId = appId;
			_region = region;
			_appVersion = appVersion;
			_offline = offline;
			_connection = netConnection;
		}

		public async UniTask Execute()
		{
			PhotonNetwork.SendRate = NET_SEND_RATE;
			PhotonNetwork.SerializationRate = NET_SEND_RATE;

			// The error callback only stores the cause, and the polling loop below throws it. A
			// Connect call that returns false throws at once with cause None.
			DisconnectCause error = DisconnectCause.None;
			
			if (_offline)
			{
				_connection.ConnectOffline();
			}
			else if(!_connection.Connect(_appId, _region, null, cause => error = cause, _appVersion))
			{
				OnConnectionError(DisconnectCause.None);
			}
				
			await UniTask.WaitUntil(() =>
			{
				if (error != DisconnectCause.None)
				{
					OnConnectionError(error);
				}
				return _connection.IsConnected;
			});
		}

		void OnConnectionError(DisconnectCause disconnectCause)
		{
			// The cause's name becomes the inner exception's message, for example None when
			// Connect refused the request.
			throw new PresentationTaskException(Id, new Exception(disconnectCause.ToString()));
		}

		public async UniTask Undo()
		{
			_connection.Disconnect();
			await UniTask.WaitWhile(() => _connection.IsConnected);
		}
	}
}
