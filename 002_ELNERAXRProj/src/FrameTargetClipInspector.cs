/*
 * Edits a frame-target clip, whose camera pose is kept as a position and direction in its track
 * target's local space, plus a focus distance along that direction. Buttons preview the pose, copy
 * the viewport camera's pose into the clip and find the focus distance by raycasting. These
 * changes go through the undo manager, and Update draws the focus point each frame.
 */
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using Zenject;
using UnityEngine;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(FrameTargetClip))]
	public class FrameTargetClipInspector : BaseClipInspector<FrameTargetClip>
	{
		[Inject] private IUndoManager _undoManager;
		[Inject] private ViewportCameraInput _cameraInput;
		[Inject] private FrameCamera _camera;
		[Inject] private Toast _toast;

		protected override void Internal_Build()
		{
			base.Internal_Build();
			// Preview and FindFocus read only FirstTarget, so they need a single selection; every
			// button also needs the clip's track to have a target.
			AddProperty(new ButtonProperty("Preview", OnClickPreview, instance => !HasMultipleTargets && Validate(instance)));
			AddProperty(new ButtonProperty("CurrentCamera", GetCurrentCamera, Validate));
			AddProperty<NumberProperty>(nameof(FrameTargetClip.FocusDistance), true);
			AddProperty(new ButtonProperty("FindFocus", FindBestDistance, instance => !HasMultipleTargets && Validate(instance)));
		}

		/// <summary>
		/// Turns the stored local pose into world space with the track target's transform and casts
		/// an unbounded physics ray. A hit gives its distance as the focus; a miss returns false
		/// with -1.
		/// </summary>
		private bool TryFindBestDistance(out float distance)
		{
			var trackTransform = EditorTimelineUtils.GetTrack(FirstTarget).Target.transform;
			var pos = trackTransform.TransformPoint(FirstTarget.RelativePosition);
			var dir = trackTransform.TransformDirection(FirstTarget.RelativeDirection);

			if (Physics.Raycast(
				new Ray(pos, dir),
				out var hit,
				float.PositiveInfinity))
			{
				distance = hit.distance;
				return true;
			}

			distance = -1;
			return false;
		}

		private void FindBestDistance()
		{
			if(TryFindBestDistance(out var newDistance))
            {
				var clip = FirstTarget;
				var oldDistance = clip.FocusDistance;
				// Old and new distances are captured before the command, so undo restores the
				// value seen when the button was pressed.
				_undoManager.AddCommand(
					() => clip.FocusDistance = newDistance,
					() => clip.FocusDistance = oldDistance,
					true
					);
            } else
            {
				_toast.Show("{Text.Focus.CouldNotHitAnyObject}".GetLocalizedText());
            }
		}

		private void Update()
		{
			// The focus point is the world position plus the world direction times FocusDistance.
			// For example, position (0,1,0), direction (0,0,1) and distance 2 give (0,1,2).
			if (!HasMultipleTargets && GetNode(FirstTarget) != null)
			{
				// draw gizmo
				var trackTransform = EditorTimelineUtils.GetTrack(FirstTarget).Target.transform;
				var relPos = FirstTarget.RelativePosition;
				var relDir = FirstTarget.RelativeDirection;
				var pos = trackTransform.TransformPoint(relPos);
				var dir = trackTransform.TransformDirection(relDir);
				var point = pos + dir * FirstTarget.FocusDistance;
				XRGizmos.DrawQuad(point, Color.red);
				XRGizmos.DrawLine(pos, point, Color.red);
			}
		}

		private bool Validate(object instance) =>
			EditorTimelineUtils.GetTrack(Cast(instance)).Target != null;

		private XRObject GetNode(FrameTargetClip clip) => EditorTimelineUtils.GetTrack(clip).Target as XRObject;

		private void GetCurrentCamera()
		{
			var target = FirstTarget;

			var node = GetNode(target);
			var trackTransform = node.transform;

			var oldPos = target.RelativePosition;
			var oldDir = target.RelativeDirection;

			// The viewport camera's world pose is moved into the track target's local space, the
			// space the clip stores its pose in.
			var newPos = trackTransform.InverseTransformPoint(_cameraInput.transform.position);
			var newDir = trackTransform.InverseTransformDirection(_cameraInput.transform.forward);

			// Both commands share one undo group, so a single undo reverts the pose and the focus
			// distance together.
			using (_undoManager.BeginGroupScope())
			{
				_undoManager.AddCommand(() => Set(newPos, newDir), () => Set(oldPos, oldDir), true);

				// This runs after the pose command is applied, so the raycast uses the new
				// position and direction.
				if (TryFindBestDistance(out var newDistance))
				{
					var oldDistance = target.FocusDistance;
					_undoManager.AddCommand(
							() => target.FocusDistance = newDistance,
							() => target.FocusDistance = oldDistance,
							true
							);
				}
			}

			void Set(Vector3 pos, Vector3 dir)
			{
				target.RelativePosition = pos;
				target.RelativeDirection = dir;
			}
		}

		private void OnClickPreview()
		{
			_camera.GoTo(
				GetNode(FirstTarget).transform,
				FirstTarget.RelativePosition,
				FirstTarget.RelativeDirection,
				FirstTarget.FocusDistance
			);
		}
	}
}
