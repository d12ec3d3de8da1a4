/*
 * Lets other objects move freely, but lets this locator be reparented only where XRLocatorUtils
 * accepts the new parent.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
	public class XRLocatorHierarchyItem : MonoBehaviour, IHierarchyItem
	{
		public bool CanChangeParent(Transform target, Transform targetParent)
		{
			if (target != transform)
				return true;

			return XRLocatorUtils.IsValidLocatorParent(targetParent);
		}

		public void OnParentChanged(Transform oldParent, Transform newParent, int siblingIndex)
		{
		}
	}
}
