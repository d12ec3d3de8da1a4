/*
 * Specialises the timeline controls manager for the animation dropdown, the animation player and
 * animation clips.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
	public class AnimationsControlsManager : TimelineControlsManager<AnimationsDropdown, IAnimationPlayer, XRAnimation>
	{
	}
}
