/*
 * Inspector for TextureAnimation that shows the X and Y parts of its Speed value as two number
 * fields, mapped to index 0 and index 1.
 */
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(TextureAnimation))]
	public class TextureAnimationInspector : AutoInspector<TextureAnimation>
	{
		protected override void Internal_Build()
		{
			AddProperty<NumberProperty>("SpeedX", GetSpeedX, SetSpeedX);
			AddProperty<NumberProperty>("SpeedY", GetSpeedY, SetSpeedY);
		}
		
		private object GetSpeedX(object instance) => GetSpeed(instance, 0);
		private void SetSpeedX(object instance, object value) => SetSpeed(instance, 0, value);
		
		private object GetSpeedY(object instance) => GetSpeed(instance, 1);
		private void SetSpeedY(object instance, object value) => SetSpeed(instance, 1, value);
		
		private float GetSpeed(object instance, int axis) => Cast(instance).Speed[axis];
		private void SetSpeed(object instance, int axis, object value)
		{
			// The whole Speed value is read, changed on one axis and assigned back through the
			// setter, so the other axis keeps its value.
			var speed = Cast(instance).Speed;
			speed[axis] = (float)value;
			Cast(instance).Speed = speed;
		}
	}
}
