/*
 * A track binding HotspotClips to a Hotspot target, adding no members.
 */
namespace ELNERA.XRProjBase
{
    public class HotspotTrack : ActionTrack<Hotspot, HotspotClip> { }
}
