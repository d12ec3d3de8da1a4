using ELNERA.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A button with a label. Text is a localization key or plain text; it reaches the label only
    /// on PushChanges.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonFX : MonoBehaviour
    {
        public string Text;

        [SerializeField]
        private TextMeshProUGUI _label = default;

        private Button _button;

        public Button GetButton()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            return _button;
        }

        public void PushChanges()
        {
            _label.SetLocalizedText(Text);
        }
    }
}
