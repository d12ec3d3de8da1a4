using TMPro;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>A floating label shown next to what the pointer is over.</summary>
    public class Tooltip : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;

        public string Text => _text != null ? _text.text : null;

        public void SetText(string text)
        {
            if (_text != null) _text.text = text;
        }

        public void Show() => gameObject.SetActive(true);

        public void Hide() => gameObject.SetActive(false);
    }
}
