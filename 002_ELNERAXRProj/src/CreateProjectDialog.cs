/*
 * Runs a hidden name-entry dialog. Show attaches button handlers that call the caller's callback
 * with the typed text and reveals the dialog. Hide clears the field, strips the handlers and hides
 * it again, so each Show starts fresh.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class CreateProjectDialog : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField _inputName;
        [SerializeField]
        private Button _confirmButton;
        [SerializeField]
        private Button _cancelButton;

        public void Awake()
        {
            gameObject.SetActive(false);
        }

        public void Show(Action<string> confirm)
        {
            _confirmButton.onClick.AddListener(() =>
            {
                confirm(_inputName.text);
                Hide();
            });
            _cancelButton.onClick.AddListener(Hide);
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            _inputName.SetTextWithoutNotify(string.Empty);
            // Clearing here keeps the next Show from stacking handlers, so each click runs one
            // callback.
            _cancelButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.RemoveAllListeners();
            gameObject.SetActive(false);
        }
    }
}
