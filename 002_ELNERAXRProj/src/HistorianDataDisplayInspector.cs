/*
 * Builds the inspector for HistorianDataDisplayObject by adding one editor control per property:
 * text fields for Tag and Token, a number field for the update frequency, and boolean toggles for
 * the min, average and max flags. Every control has localization turned off.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(HistorianDataDisplayObject))]
    public class HistorianDataDisplayInspector : AutoInspector<HistorianDataDisplayObject>
    {
        protected override void Internal_Build()
        {
            AddProperty<TextProperty>(nameof(HistorianDataDisplayObject.Tag)).UseLocalization = false;
            // Token is shown as a four-line multiline text box, unlike the single-line Tag field.
            var token = AddProperty<TextProperty>(nameof(HistorianDataDisplayObject.Token));
            token.Multiline = true;
            token.LineCount = 4;
            token.UseLocalization = false;
            
            AddProperty<NumberProperty>(nameof(HistorianDataDisplayObject.UpdateFrequencyInSeconds)).UseLocalization = false;
            AddProperty<GenericProperty<bool>>(nameof(HistorianDataDisplayObject.ShowMin)).UseLocalization = false;
            AddProperty<GenericProperty<bool>>(nameof(HistorianDataDisplayObject.ShowAverage)).UseLocalization = false;
            AddProperty<GenericProperty<bool>>(nameof(HistorianDataDisplayObject.ShowMax)).UseLocalization = false;
        }
    }
}
