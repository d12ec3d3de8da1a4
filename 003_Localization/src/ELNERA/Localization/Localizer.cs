/*
 * Base for components that redraw from the shared LocalizationSource when the key in Value is set,
 * the object is enabled, or the source reports a language change; subclasses supply Locate, which
 * runs only while Value is non-empty.
 */
using UnityEngine;

namespace ELNERA.Localization
{
    public abstract class Localizer : MonoBehaviour
    {
        private LocalizationSource Source => LocalizationSource.Instance;

        [SerializeField]
        private string _value;

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                // Setting the key refreshes at once, even while the object is disabled.
                Internal_Locate();
            }
        }

        protected virtual void Awake() { }

        /// <summary>
        /// The listener is added in Start and removed in OnDestroy, so it stays attached while the
        /// object is disabled.
        /// </summary>
        protected virtual void Start() { Source.OnLanguageChanged.AddListener(OnLanguageChanged); }

        private void OnDestroy() { Source.OnLanguageChanged.RemoveListener(OnLanguageChanged); }

        private void OnEnable() { Internal_Locate(); }

        private void OnLanguageChanged(Language language) { Internal_Locate(); }

        public Term GetTerm(string id) { return Source.GetTerm(id); }

        private void Internal_Locate()
        {
            // With no key set, Locate is not called, so subclasses can count on a non-empty key.
            if (string.IsNullOrEmpty(_value) == false)
            {
                Locate();
            }
        }

        protected abstract void Locate();
    }
}
