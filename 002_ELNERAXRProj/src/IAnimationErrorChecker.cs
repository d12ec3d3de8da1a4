using System.Collections.Generic;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Looks for one kind of fault in the clips of animations.
    /// </summary>
    public interface IAnimationErrorChecker
    {
        IEnumerable<IAnimationError> Analyze(IReadOnlyList<IClipAnalysisData> analyzeData);
    }
}
