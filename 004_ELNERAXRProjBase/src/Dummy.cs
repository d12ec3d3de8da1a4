/*
 * Library object that only holds six transform handles: body, both hands, both feet and a look-at
 * target.
 */
using UnityEngine;

namespace ELNERA.XRProjBase {
	[LibraryId("Dummy")]
	[DefaultFolder("Dummy")]
	public class Dummy : LibraryObject {
		public TransformHandle Body;
		public TransformHandle LeftHand;
		public TransformHandle RightHand;
		public TransformHandle LeftFoot;
		public TransformHandle RightFoot;
		public TransformHandle LookAt;
	}
}
