/*
 * A transform can parent a locator if it has an XRScene, or if it or an ancestor has an XRModel.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public static class XRLocatorUtils
	{
		public static bool IsValidLocatorParent(Transform target)
		{
			return target.TryGetComponent<XRScene>(out _) || target.GetComponentInParent<XRModel>() != null;
		}
	}
}
