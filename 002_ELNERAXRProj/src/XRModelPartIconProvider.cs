/*
 * Gives every XRModelPart an icon: the mesh icon when it also has an XRRenderer, and the locator
 * icon otherwise.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class XRModelPartIconProvider : HierarchyCustomIconProvider<XRModelPart>
    {
        [SerializeField]
        private Sprite _meshIcon;

        [SerializeField]
        private Sprite _locatorIcon;

        protected override bool Internal_TryResolveIcon(XRModelPart instance, out Sprite icon)
        {
            // Always returning true ends the provider search for model parts.
            icon = instance.TryGetComponent<XRRenderer>(out _) ? _meshIcon : _locatorIcon;
            return true;
        }
    }
}
