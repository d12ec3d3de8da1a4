/*
 * Draws a LabelProperty as styled text only, with no value input. UpdateText lets callers change
 * the shown text after loading.
 */
namespace ELNERA.XRProj
{
    public class LabelPropertyDrawer : InspectorPropertyDrawer
    {
        public override bool CanHandle(InspectorProperty inspectorProperty) => inspectorProperty is LabelProperty;

        public override void LoadProperty(InspectorProperty property)
        {
            // The base call sets the text and tooltip first, and the styling from the
            // LabelProperty is applied to the label afterwards.
            base.LoadProperty(property);

            var labelProp = (LabelProperty)property;
            NameText.horizontalAlignment = labelProp.Alignment;
            NameText.color = labelProp.Color;
            NameText.fontStyle = labelProp.Style;

            if (labelProp.CustomFontSize > 0)
            {
                NameText.fontSize = labelProp.CustomFontSize;
            }
        }

        public void UpdateText(string text) => NameText.text = text;

        protected override void InitComponent()
        {
        }
    }
}
