using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// What the importer records for one animation clip of a model: the clip, and for each
    /// component it moves, the names of the members it animates.
    /// </summary>
    public class ExternalAnimationInfo
    {
        public AnimationClip Clip { get; }
        public List<ExternalAnimationTarget> Targets { get; } = new List<ExternalAnimationTarget>();

        public ExternalAnimationInfo(AnimationClip clip)
        {
            Clip = clip;
        }
    }

    /// <summary>
    /// A component moved by an imported clip and the names of its animated members (properties
    /// or fields, read by reflection).
    /// </summary>
    public class ExternalAnimationTarget
    {
        public Component Target { get; }
        public List<string> Properties { get; } = new List<string>();

        public ExternalAnimationTarget(Component target, params string[] properties)
        {
            Target = target;
            Properties.AddRange(properties);
        }
    }
}
