namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The hints shown while a procedure step waits for its activation; nothing calls a member of it.
    /// </summary>
    public interface IProcedureHintsService
    {
    }
}
