/*
 * Matches SeparatorProperty rows; it has no input and binds no value.
 */
namespace ELNERA.XRProj
{
    public class SeparatorPropertyDrawer : InspectorPropertyDrawerBase
    {
        public override bool CanHandle(InspectorProperty inspectorProperty) => inspectorProperty is SeparatorProperty;
    }
}
