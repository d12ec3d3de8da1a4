/*
 * A saved library object for a camera viewpoint: its serialized Mode and FocusDistance, its
 * position, its rotation and its visibility all read or write the ICameraPose found among its
 * children.
 */
using UnityEngine;
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase {
	[LibraryId("Hotspot")]
	[DefaultFolder("Hotspot", Order = -100)]
	public class Hotspot : LibraryObject {
		[SerializeProperty]
		public CameraPoseMode Mode {
			get => Pose.Mode;
			set => Pose.Mode = value;
		}

		[SerializeProperty]
		public float FocusDistance {
			get => Pose.FocusDistance;
			set => Pose.FocusDistance = value;
		}

		private ICameraPose _pose;

		/// <summary>
		/// Found once among the children, active or not (a library template is inactive), and cached.
		/// </summary>
		public ICameraPose Pose {
			get {
				if (_pose == null) {
					_pose = GetComponentInChildren<ICameraPose>(true);
				}
				return _pose;
			}
		}

		public Texture2D Preview { get; set; }

		public Vector3 GetPosition() => Pose.Transform.position;

		public Quaternion GetRotation() => Pose.Transform.rotation;

		public void SetVisible(bool isVisible) {
			// Hiding goes through the pose's own active flag rather than deactivating this object.
			Pose.IsActive = isVisible;
		}
	}
}
