/*
 * Drives the lobby screen. Whenever the connection selector changes, it connects to Photon or
 * switches to offline. It keeps the room dropdown in step with the matchmaker's room cache, and on
 * Start it creates or joins a room and then loads the target scene with the VR flag and player
 * name. Listeners on the injected connection and matchmaker are added in Awake and removed in
 * OnDestroy. A refused connect attempt, or a disconnect not caused by the client, retries after
 * one second through WaitAndReconnect. Once Start is pressed, selector changes stop starting
 * connections until a disconnect unlocks them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseNetworking;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.BaseVR
{
    public class ConnectionWindow : MonoBehaviour
    {
        [Header("UI References")]
        public TextMeshProUGUI HeaderText;
        public TextMeshProUGUI StatusText;
        public Toggle VRToggle;
        public TMP_InputField NameInput;
        public TypeConnectionSelector TypeConnectionSelector;

        [Header("Room")]
        public TMP_InputField RoomNameInput;
        public TMP_Dropdown RoomsDropdown;
        public Button StartButton;

        [Header("Connection Config")]
        public string AppId = "DIGITE O APP ID AQUI";
        public string Region = "sa";

        [Header("Other Configs")]
        public string Language = "en-US";
        public bool CanConnectOffline = true;
        public string TargetScene;

        private NetMatchMaker _matchMaker;
        private INetConnection _connection;
        private SceneLoaderService _sceneLoader;


        /// <summary>
        /// VRConnected always returns false, so SetVRToggle switches the VR toggle off and makes it
        /// non-interactable.
        /// </summary>
        public bool VRConnected => false;

        /// <summary>
        /// Zenject supplies the singletons bound in ConnectionInstaller here; they must be set
        /// before Awake, because AssignEvents subscribes to them.
        /// </summary>
        [Inject]
        public void Constructor(INetConnection connection, NetMatchMaker matchMaker, SceneLoaderService sceneLoader)
        {
            _matchMaker = matchMaker;
            _connection = connection;
            _sceneLoader = sceneLoader;
        }

        private void Awake()
        {
            AutoSetHeader();
            AssignEvents();
            SetStatus("Disconnected");

            SetLanguage();
            SetFullScreenMode();
        }

        /// <summary>
        /// Becomes false when Start is clicked and true again on the next disconnect, so toggling
        /// the selector in between neither reconnects nor switches to offline.
        /// </summary>
        private bool _canToggleMode = true;

        /// <summary>
        /// Runs on every selector change. OFFLINE goes straight to ConnectOffline, while CREATE and
        /// JOIN both go through TryConnect, which ignores the call if an online connection already
        /// exists.
        /// </summary>
        void UpdateConnectionMode()
        {
            if (!_canToggleMode)
            {
                return;
            }

            if (TypeConnectionSelector.Selected == TypeConnection.OFFLINE)
            {
                SetStatus("Offline");
                _connection.ConnectOffline();
                return;
            }

            TryConnect();
        }

        private void Start()
        {
            SetVRToggle();
        }

        private void OnDestroy()
        {
            _connection.OnDisconnect.RemoveListener(OnDisconnect);
            _matchMaker.OnUpdateRoomList.RemoveListener(OnRoomListChange);
        }

        private void Update()
        {
            // Polled every frame, so the Start button enables as soon as the connection reports
            // connected and disables again if it drops.
            StartButton.interactable = _connection.IsConnected;
        }

        private void AutoSetHeader()
        {
            if (HeaderText == null)
            {
                return;
            }

            // Only the literal placeholder is replaced; any other header text set in the scene is
            // kept as is.
            if (HeaderText.text == "{ProjectName}")
            {
                HeaderText.text = Application.productName;
            }
        }

        private void SetLanguage()
        {
            Localization.LocalizationSource.Instance.SetActiveLanguage(Language);
        }

        private void SetFullScreenMode()
        {
            Screen.fullScreen = true;
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }

        public void SetStatus(string status)
        {
            StatusText.text = status;
        }

        private void SetVRToggle()
        {
            if (!VRConnected)
            {
                VRToggle.isOn = false;
            }

            VRToggle.interactable = VRConnected;
        }

        /// <summary>
        /// TypeConnectionSelector fires OnToggleChanged from its Start, after every Awake has run,
        /// so the initial selection also reaches UpdateConnectionMode through this listener.
        /// </summary>
        private void AssignEvents()
        {
            StartButton.onClick.AddListener(OnClickStartButton);
            _connection.OnDisconnect.AddListener(OnDisconnect);
            _matchMaker.OnUpdateRoomList.AddListener(OnRoomListChange);
            TypeConnectionSelector.OnToggleChanged.AddListener(UpdateConnectionMode);
        }

        private void OnClickStartButton()
        {
            _canToggleMode = false;
            // CREATE and OFFLINE both create a room named after RoomNameInput; only JOIN uses the
            // dropdown.
            TypeConnection type = TypeConnectionSelector.Selected;
            switch (type)
            {
                case TypeConnection.CREATE:
                case TypeConnection.OFFLINE:
                    CreateRoom();
                    return;

                case TypeConnection.JOIN:
                    JoinRoom();
                    return;
            }
        }

        /// <summary>
        /// The delta argument is ignored, and the whole dropdown is rebuilt from RoomCache.
        /// Example: a cache holding A (open, visible, 2 players) and B (closed) shows only A; an
        /// open room with 0 players is also hidden.
        /// </summary>
        private void OnRoomListChange(List<RoomInfo> roomsDelta)
        {
            bool IsValidRoom(RoomInfo roomInfo) => roomInfo.IsOpen && roomInfo.IsVisible && roomInfo.PlayerCount > 0;

            RoomsDropdown.ClearOptions();

            var items = _matchMaker.RoomCache.Values.Where(IsValidRoom).Select(room => room.Name).ToList();
            RoomsDropdown.AddOptions(items);
        }

        private void CreateRoom()
        {
            // PublishUserId makes Photon share each player's user id with the others in the room.
            var roomOptions = new RoomOptions { PublishUserId = true };

            _matchMaker.CreateRoom(RoomNameInput.text, roomOptions, OnJoinRoom, OnJoinError);
        }

        private void JoinRoom()
        {
            Debug.Log("JoinRoom: " + RoomsDropdown.captionText.text);
            // The caption text is the name of the room currently selected in the dropdown, as last
            // filled by OnRoomListChange.
            _matchMaker.JoinRoom(RoomsDropdown.captionText.text, OnJoinRoom, OnJoinError);
        }

        private void OnJoinError(short code, string message)
        {
            Debug.LogError($"Error joining room {code} - {message}");
        }

        void OnJoinRoom()
        {
            SetStatus("Loading Scene");
            // The VR flag and player name come from the UI at the moment the join succeeds, not
            // when Start was clicked.
            _sceneLoader.Load(TargetScene, VRToggle.isOn, NameInput.text);
        }

        private void TryConnect()
        {
            // Example: with CREATE selected, already connected online, the call returns; if the
            // current connection is offline mode, it proceeds and connects online.
            if (TypeConnectionSelector.Selected == TypeConnection.OFFLINE || (PhotonNetwork.IsConnected && !_connection.IsOffline))
            {
                return;
            }

            SetStatus("Connecting");

            if (!_connection.Connect(AppId, Region, OnConnected))
            {
                // Esse caso só ocorre se já estiver tentando se conectar.
                StartCoroutine(WaitAndReconnect());
            }
        }

        /// <summary>
        /// Each refused attempt schedules another one a second later, so retries continue once per
        /// second until Connect accepts or TryConnect's early return applies.
        /// </summary>
        IEnumerator WaitAndReconnect()
        {
            yield return new WaitForSeconds(1);
            TryConnect();
        }

        private void OnConnected()
        {
            SetStatus("Connected");
        }

        /// <summary>
        /// Any cause except a client-initiated disconnect schedules a reconnect. The mode lock is
        /// then released, and if OFFLINE is selected the connection is reopened offline through
        /// UpdateConnectionMode.
        /// </summary>
        private void OnDisconnect(DisconnectCause cause)
        {
            if (cause != DisconnectCause.DisconnectByClientLogic)
            {
                // Essa é referente a uma desconexão feita pelo próprio cliente. então só reconecta em algum outro caso.
                StartCoroutine(WaitAndReconnect());
            }

            _canToggleMode = true;

            if (TypeConnectionSelector.Selected == TypeConnection.OFFLINE)
            {
                // Caso a autenticação for online e cair/desligar, muda para offline.
                UpdateConnectionMode();
            }
        }
    }
}
