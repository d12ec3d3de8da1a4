/*
 * Shows a toast whenever the analyzer finishes fixing errors; for 3 errors it shows "3 " followed
 * by the localized message.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class DisplayAnimationErrorMessages : MonoBehaviour
    {
        [SerializeField] private Toast _toast;
        [SerializeField] private string _message = "{Text.Animation.ErrorsFixed}";
        [Inject] private AnimationAnalyzer _analyzer;

        private void Awake()
        {
            // Subscribing in Awake and removing in OnDestroy keeps the analyzer from calling into
            // a destroyed object.
            _analyzer.OnFixErrors += OnFixErrors;
        }

        private void OnDestroy()
        {
            _analyzer.OnFixErrors -= OnFixErrors;
        }

        private void OnFixErrors(IReadOnlyList<IAnimationError> errors)
        {
            _toast.Show($"{errors.Count} {_message.GetLocalizedText(true)}", 1);
        }
    }
}
