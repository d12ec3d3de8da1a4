using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// One axis of a Vector3 input was changed to the value.
    /// </summary>
    public delegate void Vector3AxisChanged(TransformAxis axis, float value);
}
