/*
 * Puts the local client into a Photon room for the project loaded by LoadProjectTask. Execute
 * renumbers the scene's PhotonViews, sets send rates and offline mode, joins a room by code or
 * creates one, then waits until the matchmaker reports InRoom. A refused request or a failure
 * callback ends it with a PresentationTaskException, and Undo leaves the room and waits until it
 * is out.
 */
using ELNERA.BaseNetworking;
using Cysharp.Threading.Tasks;
using ExitGames.Client.Photon;
using System.Linq;

namespace ELNERA.XRPlatform
{
	using Photon.Pun;
	using Photon.Realtime;
	using BaseVR;
	using XRProjBase;
	using Zenject;

	public class JoinRoomTask : IPresentationTask
	{
		[Inject] NetMatchMaker _matchMaker;
		[Inject] ICallServiceCore _callService;

		readonly LoadProjectTask _projTask;
		readonly JoinPresentationOptions _options;

		public const int NET_SEND_RATE = 10;
		public const int MAX_PLAYERS = 10;

		public bool RetryOnError { get; } = true;
		public PresentationTaskId Id { get; } = PresentationTaskId.JoinRoom;

		public JoinRoomTask(
			JoinPresentationOptions options,
			LoadProjectTask projTask)
		{
			_options = options;
			_projTask = projTask;
		}

		public async UniTask Execute()
		{
			AssignViewIds();
			bool joinFailed = false;
			MeetingUtils.InitPlayer();
			PhotonNetwork.SendRate = NET_SEND_RATE;
			PhotonNetwork.SerializationRate = NET_SEND_RATE;
			PhotonNetwork.OfflineMode = _options.Mode == JoinPresentationMode.Offline;

			bool success;

			// Every mode except Join creates a room with the project's room properties, Offline
			// included.
			if (_options.Mode == JoinPresentationMode.Join)
			{
				success = _matchMaker.JoinRoom(_options.RoomCode, null, (_, _) =>
				{
					joinFailed = true;
				});
			}
			else
			{
				ExitGames.Client.Photon.Hashtable props = RoomUtils.CreateRoomOptions(
					_projTask.Project,
					_options.RoomName,
					_options.PrivateRoom,
					_options.RoomCode);
				
				// CleanupCacheOnLeave false keeps the cached events of players who leave, and
				// PublishUserId shares user IDs between players.
				RoomOptions options = new RoomOptions
				{
					CleanupCacheOnLeave = false,
					PublishUserId = true,
					CustomRoomProperties = props,
					CustomRoomPropertiesForLobby = RoomUtils.LobbyProps,
					MaxPlayers = MAX_PLAYERS
				};

				success = _matchMaker.CreateRoom(_options.RoomCode, options, null, (_, _) =>
				{
					joinFailed = true;
				});
			}

			if (!success) { OnJoinRoomFailed(); }
			// The failure callback only sets a flag, so the check is made here: throwing inside
			// this predicate ends the wait with that exception.
			await UniTask.WaitUntil(() =>
			{
				if (joinFailed) { OnJoinRoomFailed(); }
				return _matchMaker.InRoom;
			});
		}

		void AssignViewIds()
		{
			// Numbering continues after the highest registered ViewID, or after 0 if there is
			// none. With 1001 and 2001 taken, three scene views get 2002, 2003 and 2004; inactive
			// views are renumbered too.
			int lastId = PhotonNetwork.PhotonViews.Select(v => v.ViewID).DefaultIfEmpty(0).Max();
			PhotonView[] views = _projTask.LoadedScene.GetComponentsInChildren<PhotonView>(true);

			foreach (PhotonView view in views)
			{
				PhotonNetwork.LocalCleanPhotonView(view);
				view.ViewID = ++lastId;
				PhotonNetwork.RegisterPhotonView(view);
			}
		}

		public async UniTask Undo()
		{
			if (_matchMaker.InRoom)
			{
				PhotonNetwork.LeaveRoom();
				// Sends the leave request now rather than on the next send cycle.
				PhotonNetwork.SendAllOutgoingCommands();
			}
			await UniTask.WaitWhile(() => _matchMaker.InRoom);
		}

		void OnJoinRoomFailed()
		{
			throw new PresentationTaskException(PresentationTaskId.JoinRoom);
		}
	}
}
