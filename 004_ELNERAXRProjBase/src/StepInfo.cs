/*
 * Pairs a step with the task it came from, and converts implicitly to the step so it can be passed
 * where a TaskStep is expected.
 */
namespace ELNERA.XRProjBase
{
    public readonly struct StepInfo
    {
        public readonly TaskStep Step;
        public readonly ProcedureTask Task;

        public StepInfo(ProcedureTask task, TaskStep step)
        {
            Task = task;
            Step = step;
        }
        
        
        public static implicit operator TaskStep(StepInfo info) => info.Step;
    }
}
