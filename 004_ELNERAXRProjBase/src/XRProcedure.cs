/*
 * Root of a procedure: an ordered list of tasks kept as transform children. Duration is summed
 * over every step of every task on each read, and GetStep counts steps across tasks in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [DefaultFolder("Procedures")]
    public class XRProcedure : ProcedureData, IXRTimeline
    {
        [SerializeField]
        private List<ProcedureTask> _tasks = new List<ProcedureTask>();
        
        
        public IReadOnlyList<ProcedureTask> Tasks => _tasks;
        public string Name => name;
        public override float Duration => Internal_GetDuration();
        public ProcedureTask this[int index] => _tasks[index];
        
        
        public void AddTask(ProcedureTask task)
        {
            // Adding or inserting reparents the task. Removing detaches it to the scene root and
            // drops only its first occurrence.
            task.transform.parent = transform;
            _tasks.Add(task);
        }

        public void InsertTask(int index, ProcedureTask task)
        {
            task.transform.parent = transform;
            _tasks.Insert(index, task);
        }
        
        public void RemoveTask(ProcedureTask task)
        {
            task.transform.parent = null;
            _tasks.Remove(task);
        }

        /// <summary>
        /// Counts every step, including zero-duration ones. With tasks of 2 and 3 steps, index 3
        /// returns the second step of the second task, and any index outside 0..4 returns null.
        /// </summary>
        public TaskStep GetStep(int index)
        {
            int stepIndex = 0;
            foreach (ProcedureTask task in _tasks)
            {
                foreach (TaskStep step in task.Steps)
                {
                    if (stepIndex == index)
                    {
                        return step;
                    }
                    stepIndex ++;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds up step durations directly, which gives the same total as summing each
        /// ProcedureTask.Duration.
        /// </summary>
        private float Internal_GetDuration()
        {
            float duration = 0;
            foreach (ProcedureTask task in Tasks)
            {
                foreach (TaskStep step in task.Steps)
                {
                    duration += step.Duration;
                }
            }

            return duration;
        }
    }
}
