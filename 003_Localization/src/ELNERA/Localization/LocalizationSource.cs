/*
 * Serves as the single ScriptableObject loaded from Resources under "Localization" and owns all
 * languages and the active one. OnEnable builds a Language from each LanguageAssets record,
 * records their ids, and then activates the language saved in PlayerPrefs. Term lookups always go
 * through the active language with lowercased keys. Switching language raises OnLanguageChanged,
 * which Localizer components use to redraw, and scene components may add or remove terms at
 * runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ELNERA.Localization
{
    public class LocalizationSource : ScriptableObject
    {
        private static LocalizationSource _instance;

        private const string LANGUAGES_FILE = "_Language.csv";
        /// <summary>
        /// Matches one {...} token with no nested closing brace, and StringExtensions uses it to
        /// find keys inside text.
        /// </summary>
        public const  string TOKEN_REGEX    = @"\{([^\}]*)\}";
        private const string SHORT_NAME_REGEX = @"\(([^\)]*)\)";

        [SerializeField]
        private List<LanguageAssets> _languageAssets;

        private Language _activeLanguage;

        /// <summary>
        /// Loaded lazily on first access and cached in a static field.
        /// </summary>
        public static LocalizationSource Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<LocalizationSource>("Localization");
                }

                return _instance;
            }
        }

        public Dictionary<string, Language> Languages { get; private set; }

        private string SavedLanguage
        {
            // With nothing saved, the default comes from GetSystemCurrent, which reads
            // LanguageIds. That default is evaluated on every read, even when a value is stored.
            get => PlayerPrefs.GetString("CurrentLanguage", SystemLanguageUtils.GetSystemCurrent());
            set => PlayerPrefs.SetString("CurrentLanguage", value);
        }

        public string ActiveLanguageId => ActiveLanguage?.LanguageId;
        
        public IReadOnlyList<LanguageAssets> LanguageAssets => _languageAssets;

        public Language ActiveLanguage
        {
            get
            {
                // When no language is active yet, OnEnable runs again, which rebuilds every
                // Language and drops any terms added at runtime.
                if (_activeLanguage == null)
                {
                    OnEnable();
                }

                return _activeLanguage;
            }
            set
            {
                _activeLanguage = value;
                // Raised on every assignment, even when the same language is assigned again.
                OnLanguageChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Reaching through ActiveLanguage means any lookup can trigger the initialization above.
        /// </summary>
        private Dictionary<string, Term> Terms => ActiveLanguage.Terms;
        
        public List<string> LanguageIds { get; private set; }

        public LanguageChangeEvent OnLanguageChanged = new LanguageChangeEvent();

        private void OnEnable()
        {
            ReadLanguages();
            // Must be set before SavedLanguage is read on the next line, since its default reads
            // LanguageIds.
            LanguageIds = Languages.Select(lang => lang.Key).ToList();
            SetActiveLanguage(SavedLanguage);
        }

        private void ReadLanguages()
        {
            Languages = new Dictionary<string, Language>();

            // Dictionary.Add throws if two records share a LanguageId.
            foreach (var assets in _languageAssets)
            {
                var language = new Language(assets.LanguageId, assets.LanguageName);

                foreach (var asset in assets.TextAssets)
                {
                    if (asset == null)
                    {
                        continue;
                    }

                    language.AddTerms(asset);
                }

                Languages.Add(language.LanguageId, language);
            }
        }

        /// <summary>
        /// A missing key is logged and then stored in the active language with its own id as text,
        /// so later calls find it without logging again. For example, GetTerm("Menu.Play") with no
        /// such term returns a Term whose value is "menu.play".
        /// </summary>
        public Term GetTerm(string id)
        {
            id = id.ToLower();

            if (!TryGetTerm(id, out var term))
            {
                // _activeLanguage is set by this point, because TryGetTerm went through
                // ActiveLanguage.
                _activeLanguage.AddTerm(id, id);
                Debug.LogErrorFormat("[ELNERA Localizer] ID not found in language file. {0}", id);
                // This placeholder has no owning Language.
                return new Term(id, id, null);
            }

            return term;
        }

        public bool TryGetTerm(string id, out Term term)
        {
            id = id.ToLower();
            return Terms.TryGetValue(id, out term);
        }

        public bool ContainsTerm(string id) { return Terms.ContainsKey(id.ToLower()); }

        public void SetActiveLanguage(string shortName)
        {
            // With no languages loaded the call does nothing, and ActiveLanguage stays null.
            if (Languages.Count == 0)
            {
                return;
            }

            // Language ids are matched case-sensitively, and an unknown id falls back to the first
            // language in dictionary order.
            ActiveLanguage = Languages.ContainsKey(shortName) ? Languages[shortName] : Languages.First().Value;
            // Saves the id as requested, even when the fallback language was chosen.
            SavedLanguage  = shortName;
        }

        public void AddSceneTerms(string languageId, TextAsset text)
        {
            Debug.Log("Adding scene terms.. " + languageId);
            // The indexer throws if languageId was not loaded from _languageAssets.
            Languages[languageId].AddTerms(text);
        }
        
        public void RemoveSceneTerms(string languageId, TextAsset text)
        {
            Debug.Log("Removing scene terms.. " + languageId);
            Languages[languageId].RemoveTerms(text);
        }
    }
}
