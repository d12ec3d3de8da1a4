using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of BaseVR's own start, the "Connection" scene (build index 4): its scene context
    /// and the canvas with the ConnectionWindow (a name, the VR toggle, create, join or offline, the
    /// room's name or the rooms listed, start), with the references it reads, its target the
    /// "Meeting" sub-scene. Started first (the host's second argument), it creates the application
    /// as the License scene does, whose project context holds the connection and the scene loader.
    /// </summary>
    public static class ConnectionScene
    {
        public const string Name = "Connection";

        public static void Register(string apiUrl)
        {
            SceneManager.RegisterScene((int)XRAppScene.Presentation + 2, Name, () => Build(apiUrl));
        }

        private static void Build(string apiUrl)
        {
            var context = BeginScene(apiUrl);

            var canvas = Root("Canvas", typeof(Canvas));
            var window = Child("ConnectionWindow", canvas.transform, typeof(ConnectionWindow)).GetComponent<ConnectionWindow>();
            var panel = window.transform;
            window.HeaderText = Label("Header", panel, "{ProjectName}");
            window.StatusText = Label("Status", panel, "");
            window.VRToggle = Child("VR", panel, typeof(Toggle)).GetComponent<Toggle>();
            window.NameInput = LobbyScene.Input("Name", panel);

            // Create, join and offline are one choice: the selector reacts only to the toggle switched on.
            var selector = Child("Type", panel, typeof(TypeConnectionSelector), typeof(ToggleGroup)).GetComponent<TypeConnectionSelector>();
            selector.OnToggleChanged = new UnityEvent();
            var create = Child("CreatePanel", panel);
            var join = Child("JoinPanel", panel);
            Set(selector, "_createToggle", Child("Create", selector.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(selector, "_joinToggle", Child("Join", selector.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(selector, "_offlineToogle", Child("Offline", selector.transform, typeof(Toggle)).GetComponent<Toggle>());
            Set(selector, "_createPanel", create.transform);
            Set(selector, "_joinPanel", join.transform);
            foreach (var toggle in selector.GetComponentsInChildren<Toggle>(true)) toggle.group = selector.GetComponent<ToggleGroup>();
            selector.transform.Find("Create").GetComponent<Toggle>().isOn = true;
            window.TypeConnectionSelector = selector;

            window.RoomNameInput = LobbyScene.Input("RoomName", create.transform);
            window.RoomsDropdown = Child("Rooms", join.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            window.RoomsDropdown.captionText = Label("Caption", window.RoomsDropdown.transform, "");
            window.StartButton = Button("StartButton", panel, "Start");
            window.TargetScene = PresentationScenes.Meeting;

            context.SetActive(true);
            canvas.SetActive(true);
        }
    }
}
