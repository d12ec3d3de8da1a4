/*
 * Inspector for transform constraints, with one panel for position limits and one for rotation
 * limits. Init binds each panel to the target's matching constraint data. It also wires the min
 * and max buttons, so a click copies the target's current local position or rotation component on
 * that panel's axis into the chosen limit.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	public class TransformConstrainsInspector : ObjectInspector<TransformConstrains>
	{
		[SerializeField] private ConstrainPanel _position = null;
		[SerializeField] private ConstrainPanel _rotation = null;


		/// <summary>
		/// Panel setup reads FirstTarget, so it runs after base initialisation.
		/// </summary>
		public override void Init(object comp)
		{
			base.Init(comp);
			SetupConstrainsPanel();
		}

		#region Setup
		/// <summary>
		/// Only reads values: it returns the local position or Euler rotation component for the
		/// axis, and any axis other than X or Y falls through to Z. Euler components come back in 0
		/// to 360 degrees, so a tilt of -30 reads as 330.
		/// </summary>
		private float SetSelectedValue(TransformAxis axis, bool usePosition)
		{
			Vector3 position = FirstTarget.Transform.LocalPosition;
			Vector3 rotation = FirstTarget.Transform.LocalRotation.eulerAngles;

			if (axis == TransformAxis.X)
			{
				return usePosition ? position.x : rotation.x;
			}
			else if (axis == TransformAxis.Y)
			{
				return usePosition ? position.y : rotation.y;
			}
			else
			{
				return usePosition ? position.z : rotation.z;
			}
		}

		/// <summary>
		/// min picks the lower or upper limit, and usePosition picks position or rotation.
		/// </summary>
		private void OnMinMaxClicked(AxisLimitPanel panel, bool min, bool usePosition)
		{
			float value = SetSelectedValue(panel.Axis, usePosition);
			panel.SetLimit(value, min);
		}

		private void SetupConstrainsPanel()
		{
			_position.SetConstrainData(FirstTarget.PositionConstrainData, ConstrainType.POSITION);
			_position.OnMinClicked = (panel) => OnMinMaxClicked(panel, true, true);
			_position.OnMaxClicked = (panel) => OnMinMaxClicked(panel, false, true);

			_rotation.SetConstrainData(FirstTarget.RotationConstrainData, ConstrainType.ROTATION);
			_rotation.OnMinClicked = (panel) => OnMinMaxClicked(panel, true, false);
			_rotation.OnMaxClicked = (panel) => OnMinMaxClicked(panel, false, false);
		}
		#endregion
	}
}
