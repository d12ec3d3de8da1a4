/*
 * Writes the current local time into the sibling TextMeshPro text using a .NET DateTime format
 * string. When _shouldUpdate is set, it rewrites the text about once per second while enabled;
 * otherwise it writes only on each enable.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ELNERA.BaseUnity {
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class DateTimeText : MonoBehaviour {
        /// <summary>
        /// Custom DateTime format; for example, "HH:mm:ss" at 14:05:09 shows 14:05:09.
        /// </summary>
        [SerializeField] private string _format = "dd/MM/yyyy";
        [SerializeField] private bool _shouldUpdate = false;

        private TextMeshProUGUI _text;

        private void SimplePortugueseDate() {
            _format = "dd/MM/yyyy";
            _shouldUpdate = false;
        }

        private void SimplePortugueseTime() {
            _format = "HH:mm:ss";
            _shouldUpdate = true;
        }

        private void SimpleAmericanTime() {
            _format = "hh:mm:ss tt";
            _shouldUpdate = true;
        }

        private void SimpleAmericanDate() {
            _format = "MM/dd/yyyy";
            _shouldUpdate = false;
        }

        private void Awake() {
            _text = this.GetComponent<TextMeshProUGUI>();
        }

        private void OnEnable() {
            // Writes at once so the text is correct before the first one-second wait ends.
            UpdateDate();

            if (_shouldUpdate)
                StartCoroutine(UpdateDateRoutine());
        }

        private IEnumerator UpdateDateRoutine() {
            // The loop checks enabled because disabling only the component does not stop its
            // coroutines; deactivating the GameObject does.
            while (enabled) {
                yield return new WaitForSeconds(1f);
                UpdateDate();
            }
        }

        private void UpdateDate() {
            _text.text = DateTime.Now.ToString(_format);
        }
    }
}
