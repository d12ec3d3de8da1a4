namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Adds steps to the task last added to a procedure.
    /// </summary>
    public interface IProcedureTaskBuilder : IProcedureBuilder
    {
        IProcedureTaskBuilder AddStep(string stepName);
    }
}
