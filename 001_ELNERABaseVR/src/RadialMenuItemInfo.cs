/*
 * Serializable id, display name and icon for one radial menu entry.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseVR
{
	[Serializable]
	public struct RadialMenuItemInfo
	{
		public string Id;
		public string Name;
		public Sprite Icon;
	}
}
