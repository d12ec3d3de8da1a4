using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProj;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the Lobby scene (build index 1), which the application loads once a licence
    /// is active: the scene context with the lobby's installers, the main camera, the canvas with
    /// the multi-user lobby of a project, and the editor (host/EditorCanvas.cs) with its project
    /// library (the local projects of the "Scenes" folder, and the cloud's), with their serialized
    /// references set.
    /// </summary>
    public static class LobbyScene
    {
        public static void Register()
        {
            SceneManager.RegisterScene((int)XRAppScene.Lobby, XRAppScene.Lobby.ToString(), Build);
        }

        private static void Build()
        {
            var context = new GameObject("SceneContext");
            context.SetActive(false);
            var sceneContext = context.AddComponent<SceneContext>();

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.SetActive(false);
            camera.AddComponent<Camera>();

            // The editor (002): its objects, its views under this canvas (where its ViewsInstaller
            // binds each EditorView), its project library (the editor's) and its installers; its
            // presentation view joins through this meeting lobby.
            var canvas = Root("Canvas", typeof(Canvas));
            var meetingLobby = BuildMeetingLobby(canvas.transform);
            var editor = Root("Editor");
            sceneContext.Installers = EditorCanvas.Build(editor.transform, canvas.GetComponent<Canvas>(), meetingLobby);

            context.SetActive(true);
            camera.SetActive(true);
            editor.SetActive(true);
            canvas.SetActive(true);
        }

        /// <summary>
        /// The multi-user lobby of a project: its rooms, the panel that creates a room and the one
        /// that finds a private room by its code. The presentation view shows it for a project and
        /// takes its join.
        /// </summary>
        private static MeetingLobbyView BuildMeetingLobby(Transform canvas)
        {
            var view = Child("MeetingLobby", canvas, typeof(MeetingLobbyView)).GetComponent<MeetingLobbyView>();
            var panel = view.transform;
            Set(view, "_closeButton", Button("CloseButton", panel, "X"));
            Set(view, "_projectNameText", Label("ProjectName", panel, ""));
            Set(view, "_projectDateText", Label("ProjectDate", panel, ""));
            Set(view, "_nicknameInput", Input("Nickname", panel));
            Set(view, "_statusText", Label("Status", panel, ""));

            var interaction = Child("Interaction", panel, typeof(InteractableUIGroup));
            Set(view, "_interactionPanel", interaction.GetComponent<InteractableUIGroup>());

            var rooms = Child("Rooms", interaction.transform, typeof(RoomList)).GetComponent<RoomList>();
            var item = Child("RoomItem", rooms.transform, typeof(RoomItem));
            item.SetActive(false);
            Set(item.GetComponent<RoomItem>(), "_nameText", Label("Name", item.transform, ""));
            Set(item.GetComponent<RoomItem>(), "_counterText", Label("Counter", item.transform, ""));
            Set(item.GetComponent<RoomItem>(), "_isPrivateToggle", Child("IsPrivate", item.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(item.GetComponent<RoomItem>(), "_codeText", Label("Code", item.transform, ""));
            Set(item.GetComponent<RoomItem>(), "_joinButton", Button("JoinButton", item.transform, "Join"));
            rooms.ItemPrefab = item.GetComponent<RoomItem>();
            rooms.ItemContainer = rooms.transform;
            Set(view, "_roomList", rooms);

            var create = Child("CreateRoom", interaction.transform, typeof(CreateRoomPanel)).GetComponent<CreateRoomPanel>();
            Set(create, "_nameInput", Input("Name", create.transform));
            Set(create, "_codeText", Label("Code", create.transform, ""));
            Set(create, "_toast", Child("Toast", create.transform, typeof(Toast)).GetComponent<Toast>());
            Label("Text", create.transform.Find("Toast"), "");
            Set(create, "_isPrivateToggle", Child("IsPrivate", create.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(create, "_copyCodeButton", Button("CopyCodeButton", create.transform, "Copy"));
            Set(create, "_createButton", Button("CreateButton", create.transform, "Create"));
            Set(view, "_createRoomPanel", create);

            var join = Child("PrivateRoom", interaction.transform, typeof(PrivateRoomPanel)).GetComponent<PrivateRoomPanel>();
            Set(join, "_nameText", Label("Name", join.transform, ""));
            Set(join, "_pasteCodeButton", Button("PasteCodeButton", join.transform, "Paste"));
            Set(join, "_isPrivateToggle", Child("IsPrivate", join.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(join, "_playerCountText", Label("PlayerCount", join.transform, ""));
            Set(join, "_codeInput", Input("Code", join.transform));
            Set(join, "_joinButton", Button("JoinButton", join.transform, "Join"));
            Set(view, "_privateRoomPanel", join);
            return view;
        }

        /// <summary>The join view's list of the library's projects: a row with the project's name and its join.</summary>
        internal static JoinProjectList BuildProjectList(Transform parent)
        {
            var list = Child("Projects", parent, typeof(JoinProjectList)).GetComponent<JoinProjectList>();
            var item = Child("ProjectItem", list.transform, typeof(JoinProjectItem));
            item.SetActive(false);
            Set(item.GetComponent<JoinProjectItem>(), "_nameText", Label("Name", item.transform, ""));
            Set(item.GetComponent<JoinProjectItem>(), "_joinButton", Button("JoinButton", item.transform, "Join"));
            list.ItemPrefab = item.GetComponent<JoinProjectItem>();
            list.ItemContainer = list.transform;
            return list;
        }

        internal static TMP_InputField Input(string name, Transform parent)
        {
            var input = Child(name, parent, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            input.textComponent = Label("Text", input.transform, "");
            return input;
        }
    }
}
