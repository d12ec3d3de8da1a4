/*
 * A collapsible inspector entry for one component type. ItemSetup takes the type from the row's
 * Id, shows the type name split at capital letters, and moves the drawer into Container when one
 * is given. It then restores the expanded state saved for that type. Without a drawer the options
 * button is disabled and the multi-object message is shown instead. Expansion is saved per type in
 * PlayerPrefs on every toggle change, so all entries of one type share it.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProj;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public partial class InspectorItem : ListViewItem<Type, ComponentDrawer>
    {
        [SerializeField]
        private TextMeshProUGUI _nameText;
        [Space]
        public RectTransform Container;

        [SerializeField]
        private Button _optionsButton;
        [SerializeField]
        private Toggle _toggle;
        [SerializeField]
        private Image _toggleImage;
        [Space]
        [SerializeField] private Sprite _onSprite;
        [SerializeField] private Sprite _offSprite;
        [SerializeField] private GameObject _multiObjectNotSupportedMessage;

        public UnityEngine.Events.UnityEvent<bool> OnExpandStateChange => _toggle.onValueChanged;

        public UnityEngine.Events.UnityEvent OnTryRemoveComponent { get; } = new ();

        public UnityEngine.Events.UnityEvent OnPasteComponent { get; } = new ();

        /// <summary>
        /// The key is the short type name plus a suffix, so types with the same name in different
        /// namespaces read and write one shared state.
        /// </summary>
        private static string GetStatePropName(Type type) => type.Name + "_InspectorState";

        /// <summary>
        /// Defaults to 1, so a type that has never been toggled starts expanded.
        /// </summary>
        private static bool GetComponentState(Type type) => PlayerPrefs.GetInt(GetStatePropName(type), 1) == 1;

        private static void SetComponentState(Type type, bool isOn) => PlayerPrefs.SetInt(GetStatePropName(type), isOn ? 1 : 0);

        private void Awake()
        {
            _toggle.onValueChanged.AddListener(ChangeSprite);
            _optionsButton.onClick.AddListener((() => this.ShowContextMenu(_optionsButton.transform.position, false)));
        }
        
        

        protected override void ItemSetup([CanBeNull]  ComponentDrawer data)
        {
            var type = Id;
            
            _nameText.text = type.Name.SplitByCapitals();

            var withData = data != null;
            if (withData)
            {
                // Passing false keeps the drawer's local layout values relative to Container
                // instead of preserving its world position.
                data.transform.SetParent(Container, false);
            }

            // Restores the saved state. If this changes the toggle, ChangeSprite runs and writes
            // the same value back.
            _toggle.isOn = GetComponentState(type);
            _optionsButton.interactable = withData;
            _multiObjectNotSupportedMessage.SetActive(!withData);
        }

        public void SetLocalizedName(string key)
        {
            _nameText.text = key.GetLocalizedText(true);
        }
        
        public void SetName(string value)
        {
            _nameText.text = value;
        }

        public override void Dispose()
        {
            base.Dispose();
            
            OnTryRemoveComponent.RemoveAllListeners();
        }

        /// <summary>
        /// Saves the new state under this item's type before swapping the sprite.
        /// </summary>
        private void ChangeSprite(bool isOn)
        {
            SetComponentState(Id, isOn);
            _toggleImage.sprite = isOn ? _onSprite : _offSprite;
        }
    }
}
