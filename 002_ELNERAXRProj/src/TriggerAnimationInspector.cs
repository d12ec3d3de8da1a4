/*
 * Inspector for trigger animation settings: the animation, loop and exit options, with ExitClip
 * shown only when the exit behaviour is PlayClip. The condition is edited by a nested
 * TriggerConditionInspector.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Inspector for <see cref="TriggerAnimation"/>
    /// 
    /// This uses a sub inspector. The sub inspector is named "Condition" and uses <see cref="TriggerConditionInspector"/>
    /// </summary>
    [InspectorFor(typeof(TriggerAnimation))]
    public class TriggerAnimationInspector : AutoInspector<TriggerAnimation>
    {
        protected override void Internal_Build()
        {
            AddProperty<ComponentProperty<XRAnimation>>(nameof(TriggerAnimation.Animation));
            AddProperty<GenericProperty<bool>>(nameof(TriggerAnimation.Loop));
            AddProperty<EnumProperty>(nameof(TriggerAnimation.ExitBehaviour));

            AddProperty<GenericProperty<bool>>(nameof(TriggerAnimation.CompleteLoopOnExit));
            AddProperty<ComponentProperty<XRAnimation>>(nameof(TriggerAnimation.ExitClip), condition: PlayClipOnExit);

            AddSubInspector<TriggerConditionInspector>(nameof(TriggerAnimation.Condition));
        }

        private bool PlayClipOnExit(object instance) =>
            Cast(instance).ExitBehaviour == TriggerAnimationExitBehaviour.PlayClip;
    }
}
