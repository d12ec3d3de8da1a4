using UnityEngine;
using ELNERA.XRProjBase;


namespace ELNERA.XRProj
{
    
    /// <summary>
    /// AnimationPlayer subtype for the editor that adds no members.
    /// </summary>
    public class EditorAnimationPlayer : AnimationPlayer { }
    
}
