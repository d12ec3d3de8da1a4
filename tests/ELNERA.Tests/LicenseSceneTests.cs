/*
 * Runs the License scene against a local licence service that refuses every request, and checks
 * where each refusal leaves the user. LicenseSceneTest opens the scene at the service's ApiUrl,
 * finds its LicenseManagerUI, and collects error and exception log messages in Errors. It also
 * provides Pump, which runs frames in real time up to a timeout; Shown, which reads a view's fade
 * target; and AssertRefused, which waits for the ServiceUnavailable dialog. LicenseSceneTests
 * drive login, register, password recovery, remembered credentials, local licence files and logout
 * through the views' fields and buttons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.Host;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The License scene as the host opens it, with the REST address pointed at the refusing
    /// stand-in of the licence service.
    /// </summary>
    public abstract class LicenseSceneTest : StandInTest
    {
        /// <summary>
        /// Created per test instance. Its ApiUrl is the REST address the scene is opened with.
        /// </summary>
        private readonly RefusingLicenseService _service = new RefusingLicenseService();
        /// <summary>
        /// Filled by OnLog. Tests match exact messages with Contains.
        /// </summary>
        protected readonly List<string> Errors = new List<string>();

        protected LicenseSceneTest()
        {
            // Application.logMessageReceived is static, so the handler is removed again in
            // Dispose.
            Application.logMessageReceived += OnLog;
        }

        protected string ServiceUrl => _service.ApiUrl;
        protected LicenseManagerUI UI { get; private set; }
        /// <summary>
        /// Looked up on every access, so the value follows scene changes and is null while no
        /// XRApplication exists.
        /// </summary>
        protected XRApplication App => Object.FindObjectOfType<XRApplication>();
        protected static LoadingScreen Loading => Object.FindObjectOfType<LoadingScreen>();
        protected static IDialogBox Dialog => DialogBox.Instance;

        private void OnLog(string condition, string stack, LogType type)
        {
            // Only errors and exceptions are kept; warnings and plain messages are ignored.
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(condition);
        }

        protected void StartScene()
        {
            LicenseScene.Open(_service.ApiUrl);
            // One frame lets the scene's objects start before LicenseManagerUI is looked up.
            StandInEngine.Step();
            UI = Object.FindObjectOfType<LicenseManagerUI>();
        }

        /// <summary>The License scene, then the given scene as the application loads it after an activation.</summary>
        protected void OpenScene(XRAppScene scene)
        {
            StartScene();
            App.LoadScene(scene);
            Assert.True(Pump(() => App.Scene == scene));
        }

        /// <summary>The container of the open scene's context.</summary>
        protected static Zenject.DiContainer SceneContainer => Object.FindObjectOfType<Zenject.SceneContext>().Container;

        /// <summary>
        /// FadeIn is the target state. It is true as soon as a view starts to show, before it is
        /// fully visible, which the start test waits for separately.
        /// </summary>
        protected static bool Shown(Component view) => view.GetComponent<DisplayGroup>().FadeIn;

        /// <summary>Runs frames in real time until the condition holds, as requests answer in real time.</summary>
        protected static bool Pump(Func<bool> condition, double seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            // Bounded by real time rather than by frame count, 15 s by default.
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                StandInEngine.Step();
                Thread.Sleep(1);
            }

            // The condition is checked once more after the loop. The result is returned rather
            // than asserted, so callers can also assert that something never happened.
            return condition();
        }

        /// <summary>Waits for the refusal: the error dialog, with the given view shown again.</summary>
        protected static void AssertRefused(Component view)
        {
            // The dialog's content is compared with the localized text of the ServiceUnavailable
            // key.
            var refused = "{Text.Rest.Error.ServiceUnavailable}".GetLocalizedText();
            Assert.True(Pump(() => Dialog.Content == refused && Shown(view)));
            Assert.False(Loading.IsVisible);
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // The log handler is removed before the base teardown, and the service is disposed
            // last.
            base.Dispose();
            _service.Dispose();
        }
    }

    public class LicenseSceneTests : LicenseSceneTest
    {
        [Fact]
        public void TheStartShowsTheLoginViewAndSetViewSwitchesViews()
        {
            StartScene();

            Assert.NotNull(App.License);
            Assert.True(Shown(UI.LoginView));
            Assert.False(Shown(UI.RegisterView));
            Assert.False(Shown(UI.RecoverPassView));
            Assert.False(Loading.IsVisible);
            Assert.Equal(XRAppScene.License, App.Scene);
            // The fade is given up to 2 s to finish.
            Assert.True(Pump(() => UI.LoginView.GetComponent<DisplayGroup>().IsFullyVisible, 2));

            UI.SetView("Register");
            Assert.True(Shown(UI.RegisterView));
            Assert.False(Shown(UI.LoginView));
            // A view hidden at once stays hidden though its fade in was still running.
            var register = UI.RegisterView.GetComponent<DisplayGroup>();
            register.HideImmediate();
            // Over half a second the register view must never stop being fully hidden.
            Assert.False(Pump(() => !register.IsFullyHidden, 0.5));

            // A name that matches no view hides all three views.
            UI.SetView("Unknown");
            Assert.False(Shown(UI.RegisterView) || Shown(UI.LoginView) || Shown(UI.RecoverPassView));
        }

        [Fact]
        public void LoginIsRefusedAndTheLocalLicenceFallbackFindsNoFile()
        {
            StartScene();
            UI.LoginView.EmailInput.text = "user@example.com";
            UI.LoginView.PassInput.text = "secret123";

            UI.LoginView.LoginButton.onClick.Invoke();

            // Right after the click, before any answer, the loading screen shows and the login
            // view is hidden.
            Assert.True(Loading.IsVisible);
            Assert.False(Shown(UI.LoginView));
            AssertRefused(UI.LoginView);
            // After the refusal, the test expects a fallback to a local licence file that does not
            // exist, reported as an error log.
            Assert.Contains("Local license file could not be found", Errors);
            Assert.Equal(default, App.License.License);
            // A refused login leaves no remembered email in PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey(UserManager.EMAIL_KEY));
        }

        [Fact]
        public void AnExpiredLocalLicenceFileDoesNotLetARefusedLoginPast()
        {
            StartScene();
            // A licence file for this machine's MAC addresses, with one date a day in the past and
            // the other 30 days back. The test expects it to be rejected as expired.
            LicenseManager.WriteLicenseToDisk(
                new LocalLicense(NetworkUtils.GetMacAddressList(), new LicenseData { Id = "old" }, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(-30)),
                App.License.LocalLicenseFilePath);
            UI.LoginView.EmailInput.text = "user@example.com";
            UI.LoginView.PassInput.text = "secret123";

            UI.LoginView.LoginButton.onClick.Invoke();

            AssertRefused(UI.LoginView);
            Assert.Contains("Local license could not validate: License Expired", Errors);
            Assert.Null(App.License.License.Id);
        }

        [Fact]
        public void ARefusedRequestRaisesTheServicesStatusCodeAndMessage()
        {
            StartScene();
            var api = new RestAPI(ServiceUrl, "v1");

            // RestAPI is called directly, outside the views. The task fails, and its exception
            // wraps the RestException carried inside the AggregateException.
            var task = api.CreateRequest("users", "me", BestHTTP.HTTPMethods.Get).Send().AsTask();
            Assert.True(Pump(() => task.IsCompleted));

            var error = Assert.IsType<RestException>(task.Exception.InnerException);
            Assert.True(error.IsServerError());
            Assert.Equal("ServiceUnavailable", error.ErrorCode);
            Assert.Equal("The licence service is not available here.", error.ErrorMessage);
        }

        [Fact]
        public void AnErrorPageThatIsNotJsonEndsTheLoginBackAtTheLoginView()
        {
            // Asked under another host name, the service's listener answers with its own HTML page.
            LicenseScene.Open(ServiceUrl.Replace("127.0.0.1", "localhost"));
            StandInEngine.Step();
            var login = Object.FindObjectOfType<LicenseManagerUI>().LoginView;
            login.EmailInput.text = "user@example.com";
            login.PassInput.text = "secret123";

            login.LoginButton.onClick.Invoke();

            Assert.True(Loading.IsVisible);
            // With no JSON in the answer, the test expects only the return to the login view with
            // the loading screen gone.
            Assert.True(Pump(() => Shown(login) && !Loading.IsVisible));
        }

        [Fact]
        public void LoginWithAnEmptyFieldGivesInvalidGrantWithoutARequest()
        {
            StartScene();
            UI.LoginView.EmailInput.text = "user@example.com";

            // The password field is empty. The InvalidGrant dialog is expected at once, with no
            // frames pumped and no loading screen.
            UI.LoginView.LoginButton.onClick.Invoke();

            Assert.Equal("{Text.Rest.Error.InvalidGrant}".GetLocalizedText(), Dialog.Content);
            Assert.False(Loading.IsVisible);
            Assert.True(Shown(UI.LoginView));
            // Per-field messages are off for the login form.
            Assert.False(UI.LoginView.PassInput.GetComponent<ValidatedInput>().ErrorsDisplay.gameObject.activeSelf);
        }

        [Fact]
        public void RememberedCredentialsLogInAtTheStartAndAreRefused()
        {
            // Stored in encrypted form before the scene starts, so the scene finds the credentials
            // at its start.
            PlayerPrefs.SetString(UserManager.EMAIL_KEY, StringCipher.Encrypt("user@example.com", UserManager.ENCRYPT_KEY));
            PlayerPrefs.SetString(UserManager.PASS_KEY, StringCipher.Encrypt("secret123", UserManager.ENCRYPT_KEY));

            StartScene();
            // A second frame lets the start-up login begin, so the loading screen is visible
            // before the refusal.
            StandInEngine.Step();

            Assert.True(Loading.IsVisible);
            AssertRefused(UI.LoginView);
        }

        [Fact]
        public void RegisterIsRefusedAndTheRegisterViewComesBack()
        {
            StartScene();
            UI.SetView("Register");
            var view = UI.RegisterView;
            view.EmailInput.text = "new@example.com";
            view.NameInput.text = "New User";
            view.PassInput.text = "password1";
            view.ConfirmPassInput.text = "password1";

            view.RegisterButton.onClick.Invoke();

            Assert.True(Loading.IsVisible);
            AssertRefused(view);
        }

        [Fact]
        public void RecoverPasswordTakesTheLoginAddressAndIsRefused()
        {
            StartScene();
            UI.LoginView.EmailInput.text = "user@example.com";
            UI.SetView("RecoverPass");
            var view = UI.RecoverPassView;
            // The address typed on the login view is carried over when switching to password
            // recovery.
            Assert.Equal("user@example.com", view.EmailInput.text);

            view.SendButton.onClick.Invoke();

            AssertRefused(view);
        }

        [Fact]
        public void LogoutClearsTheLicenceFileAndTheRememberedUserAndLoadsTheLicenseScene()
        {
            StartScene();
            var app = App;
            var path = app.License.LocalLicenseFilePath;
            // An expired licence of no machine: it stands only for the file a logout must remove.
            LicenseManager.WriteLicenseToDisk(
                new LocalLicense(new[] { "FFFFFFFFFFFF" }, default, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(-2)), path);
            PlayerPrefs.SetString(UserManager.EMAIL_KEY, StringCipher.Encrypt("user@example.com", UserManager.ENCRYPT_KEY));
            PlayerPrefs.SetString(UserManager.PASS_KEY, StringCipher.Encrypt("secret123", UserManager.ENCRYPT_KEY));
            // Unity's == reports a destroyed component as null, so oldUI becoming null marks the
            // old scene as unloaded.
            var oldUI = UI;

            app.Logout();

            Assert.False(File.Exists(path));
            Assert.False(PlayerPrefs.HasKey(UserManager.EMAIL_KEY) || PlayerPrefs.HasKey(UserManager.PASS_KEY));
            Assert.True(Pump(() => oldUI == null && Object.FindObjectOfType<LicenseManagerUI>() != null, 2));
            var newUI = Object.FindObjectOfType<LicenseManagerUI>();
            Assert.True(Shown(newUI.LoginView));
            // The application object outlives the reload of the License scene.
            Assert.True(app != null);
        }
    }
}
