using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// An activation action kept as a component on the step's object.
    /// </summary>
    public abstract class StepActivationAction : XRComponent, IActivationAction
    {
        public abstract bool IsDone { get; }
        public abstract void Begin();
        public abstract void Cancel();
    }
}
