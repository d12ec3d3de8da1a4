/*
 * Handles application-wide behaviour across scenes. It switches between the license and lobby
 * scenes on license events, and keeps a fallback camera on after each single-mode scene load until
 * a main camera exists. It also resets a temporary folder at start and keeps the screen awake only
 * in the presentation scene. Scene and context values are found by casting the active scene's
 * build index to enums, so those enums depend on build order.
 */
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;

using Zenject;

using ELNERA.XRProjBase;
using ELNERA.BaseUnity;

#pragma warning disable CS4014 // Task isn't awaited

namespace ELNERA.XRPlatform
{
    public class XRApplication : MonoBehaviour, IXRSceneContextResolver
    {
        /// <summary>
        /// XR core version where this application runs.
        /// </summary>
        public string CoreVersion => _coreVersion;
        public XRAppScene Scene => (XRAppScene)SceneManager.GetActiveScene().buildIndex;

        [Inject]
        public LicenseManager License { get; private set; } = default;
        [Inject]
        private UserManager _userManager = default;
        [Inject]
        private LoadingScreen _loadingScreen = default;

        [SerializeField]
        private string _coreVersion = "2.1.4";
        [SerializeField]
        private Camera _sceneTransitionCamera = default;

        private int _sleepTimeout;

        private void Awake()
        {
            // Saves the platform's default sleep timeout so LoadScene can restore it after a
            // presentation.
            _sleepTimeout = Screen.sleepTimeout;
            License.OnActivated.AddListener(OnLicenseActivated);
            License.OnDeactivated.AddListener(OnLicenseDeactivated);

            ClearTemporaryFolder();
            
            _sceneTransitionCamera.enabled = false;
            // Unsubscribed in OnDestroy, so the static sceneLoaded event keeps no handler for a
            // destroyed object.
            SceneManager.sceneLoaded += HandleSceneWithNoCamera;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= HandleSceneWithNoCamera;
        }

        private void HandleSceneWithNoCamera(Scene scene, LoadSceneMode mode)
        {
            // An additive load keeps the existing scenes and their cameras, so only Single loads
            // need the fallback.
            if (mode == LoadSceneMode.Single)
            {
                StartCoroutine(HandleCameraMissingRoutine());
            }
        }

        private IEnumerator HandleCameraMissingRoutine()
        {
            _sceneTransitionCamera.enabled = true;
            // Camera.main finds an enabled camera tagged MainCamera; the loop checks once per
            // frame.
            while (!Camera.main)
            {
                yield return null;
            }
            _sceneTransitionCamera.enabled = false;
        }

        private static void ClearTemporaryFolder()
        {
            var path = FileUtils.GetLocalFolder("Temp");
            if (Directory.Exists(path))
            {
                try
                {
                    // Deletion errors are ignored; CreateDirectory afterwards succeeds even if the
                    // folder still exists.
                    Directory.Delete(path, true);
                }
                catch
                {
                }
            }
            Directory.CreateDirectory(path);
        }

#region License
        private void OnLicenseActivated(LicenseData lic)
        {
            StartCoroutine(LoadAppScene());
        }

        private IEnumerator LoadAppScene()
        {
            _loadingScreen.SetStatus("{Text.LoadingApplication}", true);
            _loadingScreen.Show();
            // Yielding the AsyncOperation keeps the loading screen up until the lobby scene has
            // finished loading.
            yield return LoadScene(XRAppScene.Lobby);
            _loadingScreen.Hide();
        }

        private void OnLicenseDeactivated()
        {
            LoadScene(XRAppScene.License);
        }
#endregion
#region Application
        public void Logout()
        {
            License.DisposeActiveLicense();
            _userManager.Logout();
        }
#endregion
#region XRAppScene
        public AsyncOperation LoadScene(XRAppScene scene)
        {
            // Any scene other than Presentation gets back the timeout saved in Awake.
            Screen.sleepTimeout = scene == XRAppScene.Presentation ? SleepTimeout.NeverSleep : _sleepTimeout;
            return SceneManager.LoadSceneAsync((int)scene);
        }
#endregion
#region Services
        public XRSceneContext GetContext()
        {
            return (XRSceneContext)SceneManager.GetActiveScene().buildIndex;
        }
#endregion
    }
}

#pragma warning restore CS4014 // Task isn't awaited
