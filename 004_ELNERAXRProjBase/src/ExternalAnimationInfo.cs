using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// What the importer records for one animation clip of a model: the clip, and for each
    /// component it moves, the names of the members it animates. Stored with the model, so that a
    /// copy of the model moves its own components.
    /// </summary>
    [Serializable]
    public class ExternalAnimationInfo
    {
        [SerializeField] private AnimationClip _clip;
        [SerializeField] private List<ExternalAnimationTarget> _targets = new List<ExternalAnimationTarget>();

        public AnimationClip Clip => _clip;
        public List<ExternalAnimationTarget> Targets => _targets;

        public ExternalAnimationInfo(AnimationClip clip)
        {
            _clip = clip;
        }
    }

    /// <summary>
    /// A component moved by an imported clip and the names of its animated members (properties
    /// or fields, read by reflection).
    /// </summary>
    [Serializable]
    public class ExternalAnimationTarget
    {
        [SerializeField] private Component _target;
        [SerializeField] private List<string> _properties = new List<string>();

        public Component Target => _target;
        public List<string> Properties => _properties;

        public ExternalAnimationTarget(Component target, params string[] properties)
        {
            _target = target;
            _properties.AddRange(properties);
        }
    }
}
