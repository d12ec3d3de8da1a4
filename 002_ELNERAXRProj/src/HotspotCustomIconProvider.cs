/*
 * Gives _homeIcon only to the hotspot its parent XRScene marks as Home; other hotspots return
 * false, so the next provider or the type map decides.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class HotspotCustomIconProvider : HierarchyCustomIconProvider<Hotspot>
    {
        [SerializeField]
        private Sprite _homeIcon;

        protected override bool Internal_TryResolveIcon(Hotspot instance, out Sprite icon)
        {
            var isHome = instance.GetComponentInParent<XRScene>().Home == instance;
            icon = isHome ? _homeIcon : null;
            return isHome;
        }
    }
}
