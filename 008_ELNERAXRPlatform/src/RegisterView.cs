/*
 * Registration form. The button or Enter in any of its four fields validates every field,
 * registers through UsersController, then logs in with remember-me on and hands the user to
 * LicenseManagerUI.OnLoggedIn. A RestException from either step shows an error dialog and returns
 * to this view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform {
    public class RegisterView : LicenseView {
        public TMP_InputField EmailInput;
        public TMP_InputField NameInput;
        public TMP_InputField PassInput;
        public TMP_InputField ConfirmPassInput;

        public Button RegisterButton;

        [Inject]
        private UsersController _usersController;

        [Inject]
        private UserManager _userManager;

        private TMP_InputField[] _inputs;

        public override string Id => "Register";

        private void Awake() {
            _inputs = new[] { EmailInput, NameInput, PassInput, ConfirmPassInput };
            foreach (var input in _inputs) {
                input.onSubmit.AddListener(v => OnClickRegister());
            }

            RegisterButton.onClick.AddListener(OnClickRegister);
        }

        private void OnClickRegister() {
            bool valid = true;
            foreach (var input in _inputs) {
                // &= keeps validating after a failure, so every field shows its own error at once.
                valid &= input.Validate();
            }

            if (valid) {
                // The progress screen stays up until OnLoggedIn or ShowError switches views.
                Manager.ShowProgress("Register");
                Register(EmailInput.text, NameInput.text, PassInput.text);
            }
        }

        private async void Register(string email, string userName, string password) {
            try {
                await _usersController.Register(email, userName, password);
                var user = await _userManager.Login(email, password, true);
                Manager.OnLoggedIn(user);
            }
            catch (RestException ex) {
                OnRegisterError(ex);
            }
        }
        
        private void OnRegisterError(RestException error) {
            Manager.ShowError(error, this);
        }
    }
}
