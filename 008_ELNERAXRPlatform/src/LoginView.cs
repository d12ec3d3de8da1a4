/*
 * Login form. Enter in the email field moves focus to the password, and Enter there or the button
 * validates both fields without showing per-field errors before logging in through UserManager. On
 * Start it logs in with stored user data if any exists. Each login shows the "Login" progress and
 * runs as a coroutine reporting to LicenseManagerUI.OnLoggedIn or OnLicenseRequestError.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform {
    public class LoginView : LicenseView {
        public TMP_InputField EmailInput;
        public TMP_InputField PassInput;
        public Toggle RememberMeToggle;
            
        [Inject]
        private UserManager _userManager;

        public Button LoginButton;

        public override string Id => "Login";

        private void Awake() {
            EmailInput.onSubmit.AddListener(text => PassInput.Select());
            PassInput.onSubmit.AddListener(_ => LoginClick());
            LoginButton.onClick.AddListener(LoginClick);
        }
        
        private void Start() {
            LoginWithStoredData();
        }
        
        private void LoginClick() {
            // The single & runs both Validate calls, so both fields' error displays are updated
            // even when the first check fails.
            if (EmailInput.Validate(false) & PassInput.Validate(false)) {
                Login(EmailInput.text, PassInput.text);   
            }
            else {
                // A failed local check is reported as one invalid-credentials error rather than
                // per-field messages.
                var error = new RestException(403, "InvalidGrant", "Invalid username and/or password!");
                Manager.ShowError(error, this);
            }
        }

        public void Login(string email, string pass) {
            var task = _userManager.Login(email, pass, RememberMeToggle.isOn);
            Internal_Login(task);
        }

        private void LoginWithStoredData() {
            if (_userManager.HasStoredUserData()) {
                var task = _userManager.LoginWithStoredUser();
                Internal_Login(task);
            }
        }
        
        private void Internal_Login(Cysharp.Threading.Tasks.UniTask<UserData> task) {
            ShowLoginMessage();
            StartCoroutine(
                task.ToRestRoutine(Manager.OnLoggedIn, Manager.OnLicenseRequestError));
        }

        private void ShowLoginMessage() {
            Manager.ShowProgress("Login");
        }
    }
}
