/*
 * Slider property for a float member; SetLimits sets both slider bounds in one call.
 */
using System;

namespace ELNERA.XRProj
{
    public class FloatSliderProperty : SliderProperty
    {
        public FloatSliderProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }

        /// <summary>
        /// Stores min and max as given, with no ordering or clamping.
        /// </summary>
        public void SetLimits(float min, float max)
        {
            Min = min;
            Max = max;
        }

        protected override Type Internal_GetPropertyType() => typeof(float);
    }
}
