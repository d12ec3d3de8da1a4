/*
 * Base for components that keep a sibling UI component's value in PlayerPrefs as JSON. The key is
 * the game object's name plus the component type name, so objects with the same name and component
 * type share one preference. Awake registers the subclass's save event. The value is loaded in
 * Awake, Start or OnEnable, as chosen by _loadEvent. Subclasses only map Preference to and from
 * their component.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.XRPlatform
{
    [DefaultExecutionOrder(-1000)] // Run before any of our user preference components so everything is set before awaking.
    public abstract class UserPreference<ComponentType, ValueType> : MonoBehaviour where ComponentType : MonoBehaviour
    {
        [SerializeField, FormerlySerializedAs("loadEvent")]
        private LoadEvent _loadEvent;

        /// <summary>
        /// The flag lets a missing component be cached as null instead of being searched for on
        /// every access.
        /// </summary>
        private ComponentType _cachedComponent;
        private bool _isComponentCached;

        public ValueType Default;

        public abstract void RegisterSaveEvent();

        public abstract void LoadPreference();

        /// <summary>
        /// Example: a Toggle on an object named Sound gives the key Sound.Toggle.
        /// </summary>
        private string PreferenceName => $"{Component.gameObject.name}.{typeof(ComponentType).Name}";

        private void Awake()
        {
            RegisterSaveEvent();

            if (_loadEvent.Equals(LoadEvent.Awake))
                LoadPreference();
        }

        private void Start()
        {
            if (_loadEvent.Equals(LoadEvent.Start))
                LoadPreference();
        }

        private void OnEnable()
        {
            if(_loadEvent.Equals(LoadEvent.OnEnable))
                LoadPreference();
        }

        public ComponentType Component
        {
            get
            {
                if (!_isComponentCached)
                {
                    _cachedComponent = GetComponent<ComponentType>();
                    _isComponentCached = true;
                }

                return _cachedComponent;
            }
        }

        public ValueType Preference
        {
            get
            {
                // GetString returns an empty string for a missing key, which falls through to
                // Default.
                string preference = PlayerPrefs.GetString(PreferenceName);

                if (string.IsNullOrEmpty(preference))
                {
                    // Reading a missing or empty value writes Default back, so the key exists
                    // after the first read.
                    Preference = Default;
                    return Default;
                }

                return JsonConvert.DeserializeObject<ValueType>(preference);
            }
            set
            {
                PlayerPrefs.SetString(PreferenceName, JsonConvert.SerializeObject(value));
            }
        }

        public void ClearPreference()
        {
            PlayerPrefs.DeleteKey(PreferenceName);
        }

        public void ShowPreference()
        {
            string debug = $"Key: {PreferenceName}";
            // The value is logged only when the key exists, so logging never creates the key
            // through the Preference getter.
            if (PreferenceExist())
            {
                debug += $" Value: {Preference}";
            }

            Debug.Log(debug);
        }

        public bool PreferenceExist() => PlayerPrefs.HasKey(PreferenceName);

        public virtual void SetPreference(ValueType value)
        {
            Preference = value;
        }
    }
}
