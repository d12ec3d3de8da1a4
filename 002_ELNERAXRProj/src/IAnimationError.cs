namespace ELNERA.XRProj
{
    /// <summary>
    /// A fault an animation checker found in a clip; Fix mends it.
    /// </summary>
    public interface IAnimationError
    {
        IClipAnalysisData Data { get; }
        void Fix();
    }
}
