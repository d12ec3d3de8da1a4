/*
 * License view with Id "Progress" whose status text is the localized key Text.License plus the
 * given code.
 */
using TMPro;
using UnityEngine;
using ELNERA.Localization;

namespace ELNERA.XRPlatform {
    public class LicenseProgressView : LicenseView {
        public TextMeshProUGUI StatusText;

        public override string Id => "Progress";

        public void SetStatus(string statusCode) {
            StatusText.SetLocalizedText("{Text.License." + statusCode + "}");
        }
    }
}
