/*
 * Fetches the latest version text over HTTP and compares it numerically with Application.version.
 * If the app is older, it shows the update button. It also holds helpers for a dialog whose Yes
 * choice opens the store page.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class VersionChecker : MonoBehaviour
    {
        private const string URL_LAST_VERSION = "https://updates.example/download/latest";
        private const string URL_WINDOWS_STORE = "ms-windows-store://pdp/?productid=YOUR_STORE_PRODUCT_ID";

        [SerializeField] private Button _updateButton;

        private void Start()
        {
        }

        /// <summary>
        /// async void means callers can't await this. An HTTP or network error ends the check
        /// silently and leaves the button as it was.
        /// </summary>
        private async void Check()
        {
            using UnityWebRequest www = UnityWebRequest.Get(URL_LAST_VERSION);
            await www.SendWebRequest();

            if (www.isHttpError || www.isNetworkError)
                return;
            
            int[] currentVersion = GetVersion(Application.version);
            // The response body must be bare dotted integers such as "1.4.2". Any other text makes
            // int.Parse throw a FormatException.
            int[] latestVersion = GetVersion(www.downloadHandler.text);

            if (IsOutdated(currentVersion, latestVersion))
            {
                SetButtonEnabled(true);
            }
        }
        
        /// <summary>
        /// Compares the versions component by component and stops at the first difference. Example:
        /// app 1.2.3 against latest 1.3.0 has 1 equal to 1, then 2 &lt; 3, so it returns true.
        /// Equal versions return false.
        /// </summary>
        private bool IsOutdated(int[] appVersion, int[] latestVersion)
        {
            for (int i = 0; i < appVersion.Length; i++)
            {
                int app = appVersion[i];
                int latest = latestVersion[i];

                if (app > latest)
                {
                    return false;
                }

                if (app < latest)
                {
                    return true;
                }
            }

            return false;
        }

        int[] GetVersion(string text)
        {
            // Example: "2.10.1" becomes {2, 10, 1}, so 10 compares greater than 9 rather than as
            // text.
            return text.Split('.').Select(int.Parse).ToArray();
        }

        void OpenNewVersionDialog()
        {
            // Choosing Yes calls OpenStore. The No button is given no action.
            DialogBox.ShowDialog("{Text.Update.NewVersionMessage}", "{Text.Update.Question}",new DialogButton("{Text.Yes}", OpenStore), new DialogButton("{Text.No}"));
        }

        void OpenStore()
        {
            Application.OpenURL(URL_WINDOWS_STORE);
        }

        void SetButtonEnabled(bool enable)
        {
            _updateButton.gameObject.SetActive(enable);
        }
    }
}
