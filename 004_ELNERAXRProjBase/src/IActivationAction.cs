namespace ELNERA.XRProjBase
{
    /// <summary>
    /// What a procedure step waits for before its animation plays.
    /// </summary>
    public interface IActivationAction
    {
        bool IsDone { get; }
        void Begin();
        void Cancel();
    }
}
