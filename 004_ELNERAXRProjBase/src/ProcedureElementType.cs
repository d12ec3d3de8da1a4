/*
 * Procedure element levels PROCEDURE, TASK and TASKSTEP; PROCEDURE is the default.
 */
namespace ELNERA.XRProjBase
{
    public enum ProcedureElementType
    {
        PROCEDURE,
        TASK,
        TASKSTEP,
    }
}
