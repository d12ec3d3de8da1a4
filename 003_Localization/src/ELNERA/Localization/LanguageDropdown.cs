/*
 * Shows every loaded language in a dropdown and makes the picked one active. Option order follows
 * LocalizationSource.Languages.Values, and _languages keeps that same order, so a dropdown index
 * maps straight to a language.
 */
using System.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.Localization
{
    [RequireComponent(typeof(TMP_Dropdown))]
    public class LanguageDropdown : MonoBehaviour
    {
        private TMP_Dropdown _dropdown;
        /// <summary>
        /// Must stay in step with the dropdown options, because OnChangeLanguage indexes it with
        /// the option index.
        /// </summary>
        private Language[]   _languages;
        
        private void Awake()
        {
            _dropdown = GetComponent<TMP_Dropdown>();
            // The listener is attached before the options are built, so the initial selection
            // below must not notify.
            _dropdown.onValueChanged.AddListener(OnChangeLanguage);

            SetupLanguages();
        }

        private void SetupLanguages()
        {
            _languages = LocalizationSource.Instance.Languages.Values.ToArray();
            
            _dropdown.ClearOptions();
            var texts = _languages.Select(lang => $"{lang.Name} ({lang.LanguageId})").ToList();
            _dropdown.AddOptions(texts);
            // Selecting without notifying avoids calling SetActiveLanguage, and with it a
            // PlayerPrefs write, during setup.
            _dropdown.SetValueWithoutNotify(GetActiveLanguageIndex());
        }

        private int GetActiveLanguageIndex()
        {
            var active = LocalizationSource.Instance.ActiveLanguage;
            var index  = 0;
            // Falls back to index 0 when the active language is not in the list.
            for (var i = 0; i < _languages.Length; i++)
            {
                if (_languages[i].LanguageId != active.LanguageId)
                {
                    continue;
                }
                
                index = i;
                break;
            }

            return index;
        }

        private void OnChangeLanguage(int index)
        {
            var language = _languages[index];
            // SetActiveLanguage also saves the id to PlayerPrefs and raises OnLanguageChanged.
            LocalizationSource.Instance.SetActiveLanguage(language.LanguageId);
        }
    }
}
