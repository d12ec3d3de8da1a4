// Stand-in for Battlehub RTCommon's tool state: the tools, the pivot modes and the runtime
// editor's shared tool settings (RuntimeTools), which the handles read.
namespace Battlehub.RTCommon
{
    public enum RuntimeTool { None, Move, Rotate, Scale }

    /// <summary>Center: the handles act about the centre of all targets; Pivot: about the first target's origin.</summary>
    public enum RuntimePivotMode { Center, Pivot }

    /// <summary>Local: the handles' axes are the first target's; Global: the world's.</summary>
    public enum RuntimePivotRotation { Local, Global }

    public class RuntimeTools
    {
        public RuntimePivotMode PivotMode { get; set; } = RuntimePivotMode.Center;
        public RuntimePivotRotation PivotRotation { get; set; } = RuntimePivotRotation.Local;
    }
}
