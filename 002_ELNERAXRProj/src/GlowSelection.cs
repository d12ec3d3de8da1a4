/*
 * Selection switches the glow on and deselection switches it off, by setting each MaterialTweener
 * on this object or its children to On or Off.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class GlowSelection : MonoBehaviour, ISelectable
    {
        public void OnSelected() => Fade(true);

        public void OnDeselected() => Fade(false);

        private void Fade(bool visible)
        {
            // Tweeners are looked up on each call, so ones added after startup are included.
            var transitions = GetComponentsInChildren<MaterialTweener>();
            foreach (var t in transitions)
                t.SetDisplayMode(visible ? DisplayMode.On : DisplayMode.Off);
        }
    }
}
