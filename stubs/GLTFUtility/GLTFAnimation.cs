// Stand-in for GLTFUtility's (Siccity) GLTFAnimation: what the import gives for each glTF animation, a
// clip (its name and length; the stand-in engine's clips keep no curves) and what it moves.
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;
using SharpGLTF.Schema2;
using UnityEngine;

namespace Siccity.GLTFUtility
{
    public class GLTFAnimation
    {
        public class ImportResult
        {
            public AnimationClip clip;
            public ExternalAnimationInfo meta;
        }

        /// <summary>
        /// One result per animation, named as in the file (else "Animation N"); for each node it moves,
        /// the transform members that its channels animate.
        /// </summary>
        internal static ImportResult[] Import(ModelRoot model, IReadOnlyDictionary<Node, Transform> nodes)
        {
            return model.LogicalAnimations.Select(anim =>
            {
                var name = string.IsNullOrEmpty(anim.Name) ? "Animation " + anim.LogicalIndex : anim.Name;
                var clip = new AnimationClip { name = name, length = anim.Duration };
                var meta = new ExternalAnimationInfo(clip);
                foreach (var group in anim.Channels.Where(c => c.TargetNode != null).GroupBy(c => c.TargetNode))
                {
                    var members = group.Select(c => Member(c.TargetNodePath)).Where(m => m != null).Distinct().ToArray();
                    if (members.Length > 0 && nodes.TryGetValue(group.Key, out var target))
                    {
                        meta.Targets.Add(new ExternalAnimationTarget(target, members));
                    }
                }

                return new ImportResult { clip = clip, meta = meta };
            }).ToArray();
        }

        /// <summary>Morph weights have no member on a stand-in transform.</summary>
        private static string Member(PropertyPath path)
        {
            switch (path)
            {
                case PropertyPath.translation: return "localPosition";
                case PropertyPath.rotation: return "localRotation";
                case PropertyPath.scale: return "localScale";
                default: return null;
            }
        }
    }
}
