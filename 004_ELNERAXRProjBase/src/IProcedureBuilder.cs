namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Builds a procedure task by task.
    /// </summary>
    public interface IProcedureBuilder
    {
        IProcedureTaskBuilder AddTask(string taskName);
        IProcedureBuilder AddTask(int stepAmount = 1);
        XRProcedure Done();
        XRProcedure Done(XRProcedure targetXRProcedure);
    }
}
