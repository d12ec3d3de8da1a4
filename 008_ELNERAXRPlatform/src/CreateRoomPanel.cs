/*
 * Form for starting a new room. It shows a generated room code, a room name prefilled from the
 * saved nickname, and a private toggle. The create button raises OnClickCreate with Create-mode
 * JoinPresentationOptions built from these fields. The code label is both where the code is shown
 * and where it is kept: RoomCode reads it back from there. The copy button is shown only while the
 * private toggle is on, and it copies that code to the clipboard.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class CreateRoomPanel : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _nameInput;
        [SerializeField] private TextMeshProUGUI _codeText;
        [Space]
        [SerializeField] private Toast _toast;
        [SerializeField] private Toggle _isPrivateToggle;
        [Space]
        [SerializeField] private Button _copyCodeButton;
        [SerializeField] private Button _createButton;
        [Inject] private UserManager _userManager;

        public event Action<JoinPresentationOptions> OnClickCreate;

        private string RoomCode
        {
            get => _codeText.text;
            set => _codeText.text = value;
        }

        private void Awake()
        {
            // The code is generated only here, so it stays the same each time the panel is
            // disabled and enabled again, until the component is recreated.
            RoomCode = GuidUtils.NewGuid();
            // The listener is registered before isOn is reset, so a switch from on to off also
            // hides the copy button.
            _isPrivateToggle.onValueChanged.AddListener(ToggleIsPrivate);
            _isPrivateToggle.isOn = false;
            _createButton.onClick.AddListener(CreateClick);
            _copyCodeButton.onClick.AddListener(CopyCodeClick);
        }

        private void OnEnable()
        {
            // This runs on every enable and overwrites any earlier edit. The result is the
            // localized room word, a space, then the saved nickname, for example "<Room> nick".
            _nameInput.text = "{Text.Room} ".GetLocalizedText() + _userManager.GetNickName();
        }

        private void CreateClick()
        {
            OnClickCreate?.Invoke(new JoinPresentationOptions
            {
                Mode = JoinPresentationMode.Create,
                PrivateRoom = _isPrivateToggle.isOn,
                RoomCode = RoomCode,
                RoomName = _nameInput.text,
            });
        }

        private void CopyCodeClick()
        {
            ClipboardUtils.Copy(RoomCode);
            // The toast shows the localized confirmation, passing 1 as its duration argument.
            _toast.Show("{Text.RoomCodeCopied}".GetLocalizedText(), 1f);
        }

        private void ToggleIsPrivate(bool isPrivate)
        {
            _copyCodeButton.gameObject.SetActive(isPrivate);
        }
    }
}
