/*
 * Declares the event raised with the new Language on each language switch, and the per-language
 * record of id, display name and CSV assets that is edited on LocalizationSource.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.Localization
{
    /// <summary>
    /// Raised by the LocalizationSource.ActiveLanguage setter, and Localizer listens to it.
    /// </summary>
    public class LanguageChangeEvent : UnityEvent<Language> { }

    /// <summary>
    /// LocalizationSource.ReadLanguages turns each of these records into one Language.
    /// </summary>
    [Serializable]
    public class LanguageAssets
    {
        [SerializeField]
        private string _languageId;

        public string LanguageId
        {
            get => _languageId;
            set => _languageId = value;
        }

        [SerializeField]
        private string _languageName;

        public string LanguageName
        {
            get => _languageName;
            set => _languageName = value;
        }

        [SerializeField]
        private List<TextAsset> _textAssets;

        public List<TextAsset> TextAssets
        {
            get => _textAssets;
            set => _textAssets = value;
        }

    }
}
