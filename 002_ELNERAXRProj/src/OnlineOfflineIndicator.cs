/*
 * At Start, shows exactly one of two icons: the offline icon when the license is local and the
 * online icon otherwise. It is not updated later.
 */
using ELNERA.XRPlatform;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj {

    public class OnlineOfflineIndicator : MonoBehaviour {
        [SerializeField] private GameObject _onlineIcon;
        [SerializeField] private GameObject _offlineIcon;
        // Zenject attributes
        [Inject] LicenseManager _license;

        void Start() {
            _onlineIcon.SetActive(!_license.IsLocal);
            _offlineIcon.SetActive(_license.IsLocal);
        }
    }

}
