namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Marks a processor of timeline items (tracks or clips); the type it handles is named by
    /// its <see cref="AnimationProcessorForAttribute"/>.
    /// </summary>
    public interface IAnimationItemProcessor
    {
    }
}
