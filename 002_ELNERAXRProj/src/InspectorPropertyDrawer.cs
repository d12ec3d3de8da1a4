/*
 * Fills in a property row's label from an inspector property and keeps its tooltip in step with
 * that label. LoadProperty takes the name and shows either a localized text or the raw name. Only
 * localized rows look up a tooltip term. Subclasses finish their setup in InitComponent, which
 * runs last. The tooltip is turned on when a tooltip text exists or when the label is cut off, and
 * this is checked again whenever the rect changes size and shortly after the object is enabled.
 */
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ModelShark;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.XRProj
{
    public abstract class InspectorPropertyDrawer : InspectorPropertyDrawerBase
    {
        [SerializeField, FormerlySerializedAs("PropertyName")]
        private string _propertyName;

        [SerializeField, FormerlySerializedAs("NameText")]
        private TextMeshProUGUI _nameText;

        private TooltipTrigger _tooltip;
        private string _tooltipText;

        public TextMeshProUGUI NameText => _nameText;

        /// <summary>
        /// Found on first use, searching inactive children too, and cached after that.
        /// </summary>
        public TooltipTrigger Tooltip =>
            _tooltip.IsRefNull() ? _tooltip = GetComponentInChildren<TooltipTrigger>(true) : _tooltip;

        public override void LoadProperty(InspectorProperty property)
        {
            base.LoadProperty(property);

            _propertyName = property.Name;
            // The doubled braces produce one literal pair, so a property named Speed gets the key
            // {Text.Property.Speed}. The tooltip key below has no braces.
            var localizationKey = $"{{Text.Property.{_propertyName}}}";

            if (property.UseLocalization)
            {
                NameText.SetLocalizedText(localizationKey);
                SetupTooltip();
            }
            else
            {
                NameText.text = _propertyName;
            }

            InitComponent();
        }

        private void SetupTooltip()
        {
            var tooltipKey = $"Text.Property.{_propertyName}.Tooltip";

            if (LocalizationSource.Instance.TryGetTerm(tooltipKey, out var term))
            {
                _tooltipText = term.Value;
            }

            UpdateTooltipState();
        }

        private void UpdateTooltipState()
        {
            var hasTooltipText = !string.IsNullOrEmpty(_tooltipText);
            // Without a tooltip term, the tooltip shows only when the label is truncated, and it
            // then repeats the full name.
            Tooltip.enabled = hasTooltipText || NameText.isTextTruncated;
            Tooltip.SetText("BodyText", hasTooltipText ? _tooltipText : NameText.text);
        }

        private void OnRectTransformDimensionsChange() => UpdateTooltipState();

        /// <summary>
        /// The check waits 0.1 s instead of running at once, because truncation depends on the
        /// label's laid-out size.
        /// </summary>
        private void OnEnable() => Invoke(nameof(UpdateTooltipState), 0.1f);

        protected abstract void InitComponent();
    }
}
