/*
 * Extension methods that find the start time of a task or step in a procedure by adding up the
 * Duration of every step before it, in task and step order.
 */
namespace ELNERA.XRProjBase
{
    public static class ProceduresHelper
    {
        public static float CalculateStart(this ProcedureTask task, XRProcedure procedure)
        {
            var start = 0f;
            foreach (var t in procedure.Tasks)
            {
                // With tasks holding steps of 2+3 and 4, the second task starts at 5.
                if (t == task)
                    break;
                foreach (var step in t.Steps)
                    start += step.Duration;
            }

            return start;
        }
        
        public static float CalculateStart(this TaskStep step, XRProcedure procedure)
        {
            var start = 0f;
            foreach (var task in procedure.Tasks)
            foreach (var s in task.Steps)
            {
                if (s == step)
                    return start;
                start += s.Duration;
            }

            // A step not found in any task gets the total of all step durations.
            return start;
        }
    }
}
