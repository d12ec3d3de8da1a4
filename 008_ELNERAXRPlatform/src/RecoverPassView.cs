/*
 * Password recovery form. Show prefills the email from the login field. Send validates it, calls
 * UserManager.RecoverPassword, then shows a confirmation naming the address and switches to the
 * login view. A RestException shows an error dialog and keeps this view.
 */
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform {
    public class RecoverPassView : LicenseView {
        public TMP_InputField EmailInput;
        public Button SendButton;
        
        public TMP_InputField LoginEmailInput;

        [Inject]
        private UserManager _userManager;

        public override string Id => "RecoverPass";

        private void Awake() {
            SendButton.onClick.AddListener(Send);
        }

        public override void Show() {
            base.Show();
            EmailInput.text = LoginEmailInput.text;
        }
        
        private async void Send() {
            if (EmailInput.Validate()) {
                try {
                    await _userManager.RecoverPassword(EmailInput.text);
                    OnEmailSent();
                }
                catch (RestException ex) {
                    Manager.ShowError(ex, this);
                }
            }
        }

        private void OnEmailSent() {
            var dialog = DialogBox.ShowDialog("Message", "{Text.Form.EmailSent}");
            // The localized dialog text is used as a format string, with the email filling {0}.
            dialog.TextContent.text = string.Format(dialog.TextContent.text, EmailInput.text);
            Manager.SetView("Login");
        }
    }
}
