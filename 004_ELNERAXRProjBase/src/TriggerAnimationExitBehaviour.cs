/*
 * Two exit behaviours: None, which is the default, or PlayClip.
 */
namespace ELNERA.XRProjBase
{
    public enum TriggerAnimationExitBehaviour
    {
        None,
        PlayClip,
    }
}
