/*
 * Base description of one inspector row: its name, whether the name is localized, and an optional
 * condition deciding whether it is shown.
 */
namespace ELNERA.XRProj
{
    public class InspectorProperty
    {
        public string Name { get; set; }
        public bool UseLocalization { get; set; } = true;

        public InspectorProperty(string name)
        {
            Name = name;
        }
        
        public InspectorConditionDelegate DisplayCondition { get; set; }
    }
}
