/*
 * Marked as the inspector for AnimationPlayerTool, its build step adds editable fields for the
 * tool's active flag, XRAnimation clip and loop flag, in that order.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(AnimationPlayerTool))]
    public class AnimationPlayerToolInspector : AutoInspector<AnimationPlayerTool>
    {
        protected override void Internal_Build()
        {
            AddProperty<GenericProperty<bool>>(nameof(AnimationPlayerTool.IsActive));
            AddProperty<ComponentProperty<XRAnimation>>(nameof(AnimationPlayerTool.Clip));
            AddProperty<GenericProperty<bool>>(nameof(AnimationPlayerTool.Loop));
        }
    }
}
