namespace ELNERA.XRProj
{
    /// <summary>
    /// A row with no value that separates the rows around it.
    /// </summary>
    public class SeparatorProperty : InspectorProperty
    {
        public SeparatorProperty() : base(nameof(SeparatorProperty))
        {
        }
    }
}
