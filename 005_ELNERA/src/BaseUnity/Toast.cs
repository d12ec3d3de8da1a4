using System.Collections;
using TMPro;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A short message shown for some seconds, then hidden. A new message replaces the shown one
    /// and restarts the time.
    /// </summary>
    public class Toast : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _text;

        private Coroutine _hide;

        public void Show(string message, float duration = 1f)
        {
            if (_text == null)
                _text = GetComponentInChildren<TMP_Text>(true);

            gameObject.SetActive(true);
            _text.text = message;
            if (_hide != null)
                StopCoroutine(_hide);
            _hide = StartCoroutine(HideAfter(duration));
        }

        private IEnumerator HideAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            _hide = null;
            gameObject.SetActive(false);
        }
    }
}
