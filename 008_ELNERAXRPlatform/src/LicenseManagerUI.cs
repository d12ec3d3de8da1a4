/*
 * Coordinates the login, register and password recovery views with a shared loading screen.
 * SetView shows the view whose Id matches, hides the others and hides the loading screen;
 * ShowProgress does the reverse. After login, a user with a company triggers a remote license
 * request run as a coroutine; any other user gets a trial license at once. A failed remote request
 * that is not a client error falls back to a locally stored license. Otherwise an error dialog
 * appears and the failing view's screen returns.
 */
using UnityEngine;
using Zenject;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform {
    /// <summary>
    /// Order -1 runs this Awake, which sets each view's Manager and shows the login view, ahead of
    /// default-order scripts. LoginView.Start can therefore call Manager right away.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class LicenseManagerUI : MonoBehaviour {
        public LoginView LoginView;
        public RegisterView RegisterView;
        public RecoverPassView RecoverPassView;

        private LicenseView[] _views;

        [Inject]
        private LoadingScreen _progressView = null;
        [Inject]
        private LicenseManager _licenseManager = null;
        
        private void Awake() {
            _views = new LicenseView[] { LoginView, RegisterView, RecoverPassView };
            foreach (var view in _views) {
                view.Manager = this;
            }

            SetView("Login");
        }

        private void Start() {
        }

        public void ShowProgress(string message) {
            // A message such as "Login" becomes the status key "{Text.License.Login}".
            _progressView.SetStatus("{Text.License." + message + "}", true);
            _progressView.Show();
            
            foreach (var view in _views) {
                view.Hide();
            }
        }

        public void SetView(string viewId) {
            _progressView.Hide();
            
            foreach (var view in _views) {
                if (view.Id == viewId) {
                    view.Show();
                }
                else {
                    view.Hide();
                }
            }
        }

        public void OnLoggedIn(UserData user) {
            if (user.HasCompany) {
                ShowProgress("GetLicense");
                StartCoroutine(
                    _licenseManager.ActivateRemoteLicense().ToRestRoutine(OnLicenseRequestSuccess,
                        OnLicenseRequestError));
            }
            else {
                var license = _licenseManager.ActivateTrialLicense();
                OnLicenseRequestSuccess(license);
            }
        }

        private void OnLicenseRequestSuccess(LicenseData lic) { }

        public void OnLicenseRequestError(RestException error) {
            OnLicenseRequestError(error.IsClientError(), error.ErrorCode);
        }

        private void OnLicenseRequestError(bool isClientError, string errorCode) {
            bool showError = true;
            if (!isClientError) {
                bool gotLocalLicense = _licenseManager.TryActivateLocalLicense(out var localLic);
                showError = !gotLocalLicense;

                if (gotLocalLicense) {
                    // The status here is the literal "Offline", not a Text.License key.
                    _progressView.SetStatus("Offline", true);
                    OnLicenseRequestSuccess(localLic);
                }
            }

            if (showError) {
                Internal_ShowError(errorCode, LoginView);
            }
        }

        public void ShowError(RestException error, LicenseView view) {
            Internal_ShowError(error.ErrorCode, view);
        }
        
        private void Internal_ShowError(string errorCode, LicenseView view) {
            DialogBox.ShowDialog("Error", "{Text.Rest.Error." + errorCode + "}");
            SetView(view.Id);
        }
    }
}
