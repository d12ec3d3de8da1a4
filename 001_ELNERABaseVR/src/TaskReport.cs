/*
 * Keeps a task's score. It starts at the task's Points, and each evaluation subtracts its
 * deduction and appends its observations, so 10 minus 1.5 gives 8.5; nothing stops the score from
 * going below zero.
 */
using System.Collections.Generic;

namespace ELNERA.BaseVR
{
    public class TaskReport
    {
        private readonly List<string> _observations = new();

        public ProcedureTask Task { get; }
        public float Points { get; private set; }
        public IReadOnlyList<string> Observations => _observations;

        public TaskReport(ProcedureTask task)
        {
            Task = task;
            Points = task.Points;
        }

        public void AddEvaluation(float deducePoints, IReadOnlyList<string> observations)
        {
            Points -= deducePoints;
            _observations.AddRange(observations);
        }
    }
}
