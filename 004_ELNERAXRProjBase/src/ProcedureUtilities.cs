/*
 * Extension that poses every step except the current one. Steps before the current step are
 * evaluated just past their end, and steps after it just before their start.
 */
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    public static class ProcedureUtilities
    {
        public static void PreAndPostEvaluateProcedureSteps(this IAnimationProcessorService animProcessor, XRProcedure procedure, TaskStep currentStep, PlayerState state)
        {
            bool passedStep = false;
                    
            var tasks = procedure.Tasks;
            foreach (ProcedureTask task in tasks)
            {
                foreach (TaskStep step in task.Steps)
                {
                    // With a null current step, every step takes this branch, so nothing is
                    // evaluated.
                    if (step == currentStep || currentStep.IsRefNull())
                    {
                        passedStep = true;
                        continue;
                    }
                            
                    // A 2 s step before the current one is evaluated at 2.01, past its end; later
                    // steps are evaluated at -0.01, before their start.
                    float duration = passedStep ? -.01f : step.Duration + .01f;
                    animProcessor.Evaluate(step, duration, state);
                }
            }
        }
    }
}
