/*
 * Factory helpers for procedure data. Every object is made through XRNode.New, and the task
 * helpers add steps with AddStep so the steps are parented under the new task. GetBuilder passes
 * its optional name through to ProcedureBuilder.Create.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase.Internal;
using JetBrains.Annotations;

namespace ELNERA.XRProjBase
{
    public static class ProcedureUtil
    {
        [NotNull]
        public static IProcedureBuilder GetBuilder([CanBeNull] string procedureBuilder = null)
        {
            return ProcedureBuilder.Create(procedureBuilder);
        }

        [NotNull]
        public static ProcedureTask ProcedureTaskWithStep()
        {
            ProcedureTask task = Create<ProcedureTask>();
            task.AddStep(Create<TaskStep>());
            return task;
        }
        
        [NotNull]
        public static T Create<T>([CanBeNull] string name = null) where T : ProcedureData
        {
            return Internal_Create<T>(name);
        }
        
        [NotNull]
        public static T Create<T>(IEnumerable<TaskStep> steps) where T : ProcedureTask
        {
            T task = Internal_Create<T>(null);
            task.AddStep(steps);

            return task;
        }

        private static T Internal_Create<T>(string name) where T : ProcedureData
        {
            return XRNode.New<T>(name);
        }
    }
}
