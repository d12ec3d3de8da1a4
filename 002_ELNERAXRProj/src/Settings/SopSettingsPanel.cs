/*
 * Holds serialized references to a name label, preview image, custom toggle, path input field and
 * choose button. The class declares no behavior, so nothing in it reads or writes these fields.
 */
using ELNERA.BaseUnity;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ELNERA.XRProj.Settings
{
    public class SopSettingsPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private Image _previewImage;
        [SerializeField] private Toggle _customToggle;
        [SerializeField] private TMP_InputField _pathInput;
        [SerializeField] private Button _chooseButton;
    }
}
