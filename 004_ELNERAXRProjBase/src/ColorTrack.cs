/*
 * A track that points ColorClips at an XRObject and chooses whether child renderers are included.
 * It exposes one pseudo-property, "Colors", whose setter ignores its value and resets every
 * affected renderer's colors. That way, resetting tracked properties through AnimatedObject undoes
 * color animation.
 */
using System.Collections.Generic;
using UnityEngine;
using ELNERA.BaseUnity;


namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that applies color changes to an <see cref="XRObject"/>. 
    /// </summary>
    public class ColorTrack : ActionTrack<XRObject, ColorClip>
    {
        [SerializeField]
        private bool _affectChildren = true;
        /// <summary>
        /// Apply changes to child <see cref="XRRenderer"/>.
        /// </summary>
        public bool AffectChildren
        {
            get => _affectChildren;
            set => _affectChildren = value;
        }

        protected override IEnumerable<AnimatedProperty> Internal_CollectAnimatedProperties()
        {
            // The getter returns null, so the captured default is null. Applying that default runs
            // the setter, which discards the value and restores renderer colors.
            yield return new AnimatedProperty(Target, "Colors", () => null, _ =>
            {
                RestoreDefaultColors();
            });
        }

        public void RestoreDefaultColors()
        {
            // Passing true includes inactive children, so their colors are reset too.
            var renders = _affectChildren
                ? Target.GetComponentsInChildren<XRRenderer>(true)
                : Target.GetComponents<XRRenderer>();
            foreach (var render in renders)
            {
                render.ResetColors();
            }
        }
    }
}
