/*
 * Serializable record tying a prop id and prop kind to the limb it goes on.
 */
using System;

namespace ELNERA.BaseVR
{
	[Serializable]
	public class PropsMap
    {
		public string PropId;
		public PropType Prop;
		public LimbType Limb;
    }
}
