/*
 * Runs the presentations panel, which joins a chosen presentation, imports project files into the
 * library and switches VR on or off. Awake reads the injected application to set up the import
 * button, so Constructor must have run before it. Awake also wires the join view, the import
 * button and the VR toggle to their handlers. Joining asks for VR mode only when a headset is
 * connected and the toggle is on. The toggle handler shows a localized loading message, waits for
 * VR to switch, then shows the headset name or a no-VR message.
 */
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ELNERA.BaseVR;
using ELNERA.Localization;

namespace ELNERA.XRProj
{
    public class PresentationView : EditorView
    {
        public override string Id { get; } = "Presentations";

        [Space]
        [SerializeField] private Toggle _vrToggle;
        [SerializeField] private TextMeshProUGUI _vrWarningText;

        [SerializeField] private JoinPresentationView _joinView;

        [SerializeField] private Button _importButton;

        private readonly ExtensionFilter[] _importFilters = { new("XR Files", XRFileProject.EXTENSION) };
        private EditorScene _editor;
        private XRApplication _application;
        private XREditorProjectLibrary _projectLibrary;

        /// <summary>
        /// Queried on every read, so the result reflects the headset state at the moment of the
        /// call rather than at startup.
        /// </summary>
        private static bool IsVRConnected => VRUtils.IsVRConnected();

        [Inject]
        public void Constructor(
            XRApplication application,
            EditorScene editorScene,
            XREditorProjectLibrary projectLibrary)
        {
            _editor = editorScene;
            _application = application;
            _projectLibrary = projectLibrary;
        }

        protected override void Awake()
        {
            base.Awake();
            _joinView.OnClickJoin.AddListener(JoinPresentation); 

            // Trial licences get a disabled button, and ImportPresentation checks again and throws
            // if it is reached anyway.
            _importButton.interactable = !_application.License.IsTrial;
            _importButton.onClick.AddListener(ImportPresentation);
            _vrToggle.onValueChanged.AddListener(SetVREnabled);
            _vrWarningText.enabled = false;
        }

        private void ImportPresentation()
        {
            if (_application.License.IsTrial) {
                throw new System.Exception("Should not be able to import presentations with trial account!");
            }

            // Multiselect is on, so several files can come back, and each one is passed to the
            // library's import on its own.
            var path = FileBrowser.OpenFilePanel(
                "Select", "ToConvertFolder", _importFilters, true);

            foreach (var directory in path) {
                _projectLibrary.ImportFile(directory);
            }
        }

        public void JoinPresentation(IXRProject file, JoinPresentationOptions options)
        {
            // With the toggle on but no headset connected, the presentation still loads, without
            // VR.
            _editor.LoadPresentation(file, options, IsVRConnected && _vrToggle.isOn);
        }

        private async void SetVREnabled(bool enable)
        {
            // The message is shown only while the toggle is on, but the text is still rewritten
            // after the await when VR is being turned off.
            _vrWarningText.enabled = enable;
            if (enable)
            {
                _vrWarningText.text = "{Text.LoadingVR}...".GetLocalizedText(true);
            }
            await VRUtils.SetVREnabled(enable);
            _vrWarningText.text = IsVRConnected ? VRUtils.GetHeadset().name : "{Text.NoVR}".GetLocalizedText(true);
        }
    }
}
