/*
 * Wraps one task of its parent procedure builder: AddStep adds steps to that task, while AddTask
 * and Done hand off to the parent so a chain can move on to the next task or finish.
 */
using UnityEngine;

namespace ELNERA.XRProjBase.Internal
{
    public class ProcedureTaskBuilder : IProcedureTaskBuilder, IProcedureBuilder
    {
        private readonly ProcedureTask _task;
        private readonly ProcedureBuilder _procedureBuilder;
        
        internal ProcedureTaskBuilder(ProcedureBuilder procedureBuilder, string taskName)
        {
            _procedureBuilder = procedureBuilder;
            _task = ProcedureUtil.Create<ProcedureTask>(taskName);
            // Appending at construction puts the task in the procedure even with no steps, and
            // counts it in the parent's default task numbering.
            procedureBuilder._procedure.AddTask(_task);
        }

        public IProcedureTaskBuilder AddStep(string stepName)
        {
            //Set automatically the name of the step, in case not set.
            if (string.IsNullOrEmpty(stepName))
            {
                // Names come from the task name and the next count: task "Task 1" holding one step
                // yields "Task 1 2".
                stepName = _task.name + " " + (_task.Steps.Count + 1);
            }

            _task.AddStep(ProcedureUtil.Create<TaskStep>(stepName));
            return this;
        }

        public IProcedureBuilder AddTask(int stepAmount = 1)
        {
            // Returns the parent builder, so further calls no longer add steps to this task.
            return _procedureBuilder.AddTask(stepAmount);
        }
        
        public IProcedureTaskBuilder AddTask(string taskName)
        {
            return _procedureBuilder.AddTask(taskName);
        }
        
        
        public XRProcedure Done()
        {
            return _procedureBuilder._procedure;
        }

        public XRProcedure Done(XRProcedure targetXRProcedure)
        {
            return _procedureBuilder.Done(targetXRProcedure);
        }
    }
}
