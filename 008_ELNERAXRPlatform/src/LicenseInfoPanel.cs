/*
 * Fills a license summary once at Start from the injected managers. It shows the user's email, the
 * company name or "-" when that is empty, and the license end date in the current UI culture's
 * short date pattern. Each value appears as a localized label followed by ": " and the value. The
 * logout button is wired to XRApplication.Logout.
 */
using System.Globalization;
using ELNERA.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRPlatform {
    public class LicenseInfoPanel : MonoBehaviour {
        private UserManager _userManager;
        private XRApplication _application;
        private LicenseManager _licenseManager;

        [SerializeField]
        private TextMeshProUGUI _usernameText = default;
        [SerializeField]
        private TextMeshProUGUI _companyText = default;
        [SerializeField]
        private TextMeshProUGUI _expirationText = default;
        [SerializeField]
        private Button _logoutButton = default;
        
        /// <summary>
        /// Zenject method injection. Start reads all three fields, so this must run before it.
        /// </summary>
        [Inject]
        public void Constructor(LicenseManager licenseManager, XRApplication application,
            UserManager userManager) {
            _userManager = userManager;
            _application = application;
            _licenseManager = licenseManager;
        }

        private void Start() {
            var user = _userManager.User;
            var license = _licenseManager.License;

            var companyTemp = user.Company.Name;
            if (string.IsNullOrEmpty(companyTemp)) {
                companyTemp = "-";
            }

            SetFormattedText(_usernameText, "{Text.License.User}", user.Email);
            SetFormattedText(_companyText, "{Text.License.Company}", companyTemp);

            // For example, an en-US UI culture yields the pattern M/d/yyyy.
            string dateFormat = CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern;
            SetFormattedText(_expirationText, "{Text.License.ExpiresIn}", license.End.ToString(dateFormat));

            _logoutButton.onClick.AddListener(_application.Logout);
        }

        private void SetFormattedText(TextMeshProUGUI text, string code, string param) {
            // Produces, for example, "{Text.License.Company}: -" for an empty company name.
            text.SetLocalizedText(code + ": " + param);
        }
    }
}
