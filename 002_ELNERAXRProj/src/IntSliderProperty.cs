/*
 * A slider row whose limits are set as whole numbers; its type reads as int unless the inspector
 * gives the member's own type.
 */
using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Slider that snaps to whole numbers.
    /// </summary>
    public class IntSliderProperty : SliderProperty
    {
        public IntSliderProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }

        /// <summary>
        /// The limits are kept as floats in SliderProperty.
        /// </summary>
        public void SetLimits(int min, int max)
        {
            Min = min;
            Max = max;
        }

        protected override Type Internal_GetPropertyType() => typeof(int);
    }
}
