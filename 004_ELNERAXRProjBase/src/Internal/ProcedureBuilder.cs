/*
 * Builds an XRProcedure fluently. AddTask(string) returns a task builder whose task is already
 * appended, while AddTask(int) appends a task with numbered steps and stays on this builder. Done
 * returns the procedure, or copies its tasks into a given target.
 */
using UnityEngine;

namespace ELNERA.XRProjBase.Internal
{
    public class ProcedureBuilder : IProcedureBuilder
    {
        internal XRProcedure _procedure;

        private ProcedureBuilder(string procedureName)
        {
            //Set automatically the name of the procedure, in case not set.
            if (string.IsNullOrEmpty(procedureName))
            {
                // The integer Random.Range excludes its maximum, so names run from "Procedure0" to
                // "Procedure99".
                procedureName = "Procedure" + Random.Range(0, 100);
            }
            _procedure = ProcedureUtil.Create<XRProcedure>(procedureName);
        }

        public static IProcedureBuilder Create(string procedureName = null)
        {
            return new ProcedureBuilder(procedureName);
        }

        public IProcedureTaskBuilder AddTask(string taskName = null)
        {
            //Set automatically the name of the task, in case not set.
            if (string.IsNullOrEmpty(taskName))
            {
                // With two tasks already present, the name becomes "Task 3".
                taskName = "Task " + (_procedure.Tasks.Count + 1);
            }
            
            return new ProcedureTaskBuilder(this, taskName);
        }

        public IProcedureBuilder AddTask(int stepAmount = 1)
        {
            ProcedureTask task = ProcedureUtil.Create<ProcedureTask>();

            for (int i = 0; i < stepAmount; i++)
            {
                // Step names start at zero: stepAmount 2 gives "Step 0" and "Step 1", and zero or
                // less adds a task with no steps.
                task.AddStep(ProcedureUtil.Create<TaskStep>("Step " + i));
            }
            
            _procedure.AddTask(task);
            return this;
        }
        

        public XRProcedure Done()
        {
            return _procedure;
        }
        
        public XRProcedure Done(XRProcedure targetXRProcedure)
        {
            // The target gets this builder's tasks appended and is returned in place of the
            // builder's own procedure.
            foreach(ProcedureTask task in _procedure.Tasks)
                targetXRProcedure.AddTask(task);
            return targetXRProcedure;
        }
    }
}
