namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A key of a <see cref="TransformClip"/>.
    /// </summary>
    public class TransformFrame : KeyFrame<TransformData>
    {
        public new TransformClip GetClip() => (TransformClip)base.GetClip();
    }
}
