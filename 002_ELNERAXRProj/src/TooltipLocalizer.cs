/*
 * Treats the tooltip's parameterized field values as localization terms. Awake stores the original
 * terms and replaces each value with its localized text. Every language change then translates the
 * stored terms again. The listener on the localization singleton is removed in OnDestroy.
 */
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ModelShark;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(TooltipTrigger))]
    public class TooltipLocalizer : MonoBehaviour
    {
        private TooltipTrigger _tooltip;
        public TooltipTrigger Tooltip
        {
            get
            {
                if (_tooltip.IsRefNull())
                {
                    _tooltip = GetComponent<TooltipTrigger>();
                }
                return _tooltip;
            }
        }

        private string[] _textTerms;

        private void Awake()
        {
            LocalizationSource.Instance.OnLanguageChanged.AddListener(LanguageChanged);
            // The terms are captured before UpdateText overwrites the values, so later updates
            // translate the original terms and not text that is already translated.
            _textTerms = Tooltip.parameterizedTextFields.Select(field => field.value).ToArray();
            UpdateText();
        }

        private void OnDestroy()
        {
            LocalizationSource.Instance.OnLanguageChanged.RemoveListener(LanguageChanged);
        }

        private void LanguageChanged(Language language)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            for (var i = 0; i < _textTerms.Length; i++)
            {
                // Pairs each field with its term by index, so the field list must keep the length
                // and order it had in Awake.
                Tooltip.parameterizedTextFields[i].value = _textTerms[i].GetLocalizedText(true);
            }
        }
    }
}
