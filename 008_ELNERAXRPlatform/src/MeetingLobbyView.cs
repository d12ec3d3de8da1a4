/*
 * Lobby screen for one project. Show fills the project header and nickname, reveals the view and
 * starts a Photon connection; the interaction panel stays disabled until the connected callback
 * runs. Each room-list update from the matchmaker fills the public room list with rooms of the
 * same project. It also rebuilds a dictionary of all matching rooms, private ones included, which
 * the private-room panel uses to look up codes. Joins from the list, the private panel and the
 * create panel all pass through RaiseJoinEvent, which saves the nickname and raises OnClickJoin.
 * Disconnects with any cause other than client logic retry the connection after one second.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using DisconnectCause = Photon.Realtime.DisconnectCause;

namespace ELNERA.XRPlatform
{
    [RequireComponent(typeof(DisplayGroup))]
    public class MeetingLobbyView : MonoBehaviour
    {
        [SerializeField] private Button _closeButton;
        [Space]
        [SerializeField] private TextMeshProUGUI _projectNameText;
        [SerializeField] private TextMeshProUGUI _projectDateText;
        [SerializeField] private TMP_InputField _nicknameInput;
        [Space]
        [SerializeField] private RoomList _roomList;
        [Space]
        [SerializeField] private InteractableUIGroup _interactionPanel;
        [FormerlySerializedAs("_createPanel")]
        [SerializeField] private CreateRoomPanel _createRoomPanel;
        [SerializeField] private PrivateRoomPanel _privateRoomPanel;
        [Space]
        [SerializeField] private TextMeshProUGUI _statusText;

        private XRApplication _app;
        private LicenseManager _license;
        private UserManager _userManager;

        /// <summary>
        /// Zenject injection method. Awake subscribes to _connection and _matchMaker, so this must
        /// have run before Awake.
        /// </summary>
        [Inject]
        public void Constructor(INetConnection connection, NetMatchMaker matchMaker, LicenseManager license,
        XRApplication app, UserManager userManager)
        {
            _app = app;
            _license = license;
            _connection = connection;
            _matchMaker = matchMaker;
            _userManager = userManager;
        }

        public event Action<JoinPresentationOptions> OnClickJoin;

        /// <summary>
        /// Rebuilt on every room-list update and handed to PrivateRoomPanel by reference. Clearing
        /// and refilling it here therefore changes the panel's lookups as well.
        /// </summary>
        private readonly Dictionary<string, RoomInfo> _roomCache = new Dictionary<string, RoomInfo>();

        private NetMatchMaker _matchMaker;
        private INetConnection _connection;
        private IXRProject _project;
        private DisplayGroup _display;

        private void Awake()
        {
            _display = GetComponent<DisplayGroup>();
            _closeButton.onClick.AddListener(Close);
            _connection.OnDisconnect.AddListener(OnDisconnect);
            _matchMaker.OnUpdateRoomList.AddListener(OnRoomListChange);

            _roomList.OnClickJoin += JoinRoom;
            _privateRoomPanel.OnClickJoin += JoinRoom;
            _createRoomPanel.OnClickCreate += RaiseJoinEvent;
        }

        private void LoadNickName()
        {
            _nicknameInput.text = _userManager.GetNickName();
        }

        public void Show(IXRProject project)
        {
            LoadNickName();
            // _project is assigned before TryConnect, so room-list updates that follow the
            // connection can filter rooms by it.
            _project = project;
            _projectNameText.text = project.Name;
            _projectDateText.text = project.DateModified.ToShortDateString();
            _display.Show();
            TryConnect();
        }

        /// <summary>
        /// Waits until any connection attempt has finished, disconnects if connected, then waits
        /// until the connection reports disconnected. Only after that are the room list cleared and
        /// the view hidden.
        /// </summary>
        private async void Close()
        {
            await UniTask.WaitWhile(() => _connection.IsConnecting);
            if (_connection.IsConnected)
            {
                _connection.Disconnect();
            }
            await UniTask.WaitWhile(() => _connection.IsConnected);
            _roomList.Clear();
            _display.Hide();
        }

        private void SetStatus(string status)
        {
            // Wraps the status name in a localization key; for example "Connecting" becomes
            // "{Text.Status.Connecting}".
            _statusText.SetLocalizedText("{Text.Status." + status + "}");
        }

        private void JoinRoom(RoomInfo room)
        {
            // Join mode uses the room name as the code, and PrivateRoom keeps its default of
            // false.
            RaiseJoinEvent(new JoinPresentationOptions
            {
                Mode = JoinPresentationMode.Join,
                RoomCode = room.GetRoomCode(),
                RoomName = room.Name,
            });
        }

        private void RaiseJoinEvent(JoinPresentationOptions options)
        {
            // An empty nickname field leaves the saved nickname unchanged.
            if (!_nicknameInput.text.IsNullOrEmpty())
            {
                _userManager.SetNickName(_nicknameInput.text);
            }
            OnClickJoin?.Invoke(options);
        }

        private void TryConnect()
        {
            // When Photon already reports a connection, no attempt is made and the interaction
            // panel and status are left as they are.
            if (PhotonNetwork.IsConnected)
            {
                return;
            }
            // Stays disabled until OnConnected re-enables it.
            _interactionPanel.SetEnabled(false);
            SetStatus("Connecting");
            var endPoint = _license.PhotonServerEndPoint;
            // Connect returning false means the attempt was not started, so another try is
            // scheduled; this repeats every second until Connect accepts.
            if (!_connection.Connect(endPoint.GetAppId(), endPoint.GetRegion(), OnConnected, null, _app.CoreVersion))
            {
                WaitAndReconnect();
            }
        }

        private void OnConnected()
        {
            SetStatus("Connected");
            _interactionPanel.SetEnabled(true);
        }

        private void OnDisconnect(DisconnectCause cause)
        {
            // Only a disconnect caused by client logic skips the retry.
            if (cause != DisconnectCause.DisconnectByClientLogic)
            {
                WaitAndReconnect();
            }
        }

        private async void WaitAndReconnect()
        {
            // 1000 ms pause. The method is async void, so nothing awaits the retry.
            await UniTask.Delay(1000);
            TryConnect();
        }

        private void OnRoomListChange(List<RoomInfo> rooms)
        {
            foreach (var room in rooms)
            {
                var roomCode = room.GetRoomCode();
                if (room.RemovedFromList)
                {
                    // Removed rooms are dropped from the list regardless of which project they
                    // belong to.
                    if (_roomList.HasItem(roomCode))
                    {
                        _roomList.RemoveItem(roomCode);
                    }
                }
                else if (room.CheckProject(_project) && !room.IsPrivate())
                {
                    // Reached only for public rooms whose project id and modification ticks both
                    // match. A room already in the list has its row refreshed in place rather than
                    // added again.
                    if (!_roomList.HasItem(roomCode))
                    {
                        _roomList.AddItem(roomCode, room);
                    }
                    else
                    {
                        _roomList[roomCode].Setup(roomCode, room);
                    }
                }
            }
            _roomCache.Clear();
            // Filled from the matchmaker's full cache rather than from this update's delta, with
            // no privacy check, so private room codes can be found here.
            foreach (var room in _matchMaker.RoomCache.Values)
            {
                if(room.CheckProject(_project))
                {
                    var roomCode = room.GetRoomCode();
                    _roomCache.Add(roomCode, room);
                }
            }
            _privateRoomPanel.UpdateRoomCache(_roomCache);
        }
    }
}
