/*
 * An ordered list of steps that also owns them in the transform hierarchy. Adding or inserting a
 * step reparents it under the task, and removing it detaches it to the scene root. Duration is
 * recomputed on every read as the sum of the step durations.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class ProcedureTask : ProcedureData
    {
        [SerializeField]
        private List<TaskStep> _steps = new();
        
        
        public IReadOnlyList<TaskStep> Steps => _steps;
        public override float Duration => Internal_GetDuration();
        public TaskStep this[int index] => _steps[index];
        
        public void AddStep(TaskStep step)
        {
            step.transform.parent = transform;
            _steps.Add(step);
        }

        public void AddStep(IEnumerable<TaskStep> step)
        {
            // Materialises a lazy sequence once, so it is not enumerated twice: once for
            // reparenting and once for AddRange.
            IEnumerable<TaskStep> steps = step as ICollection<TaskStep> ?? step.ToArray();
            foreach (TaskStep content in steps)
            {
                content.transform.SetParent(transform);
            }
            _steps.AddRange(steps);
        }

        public void InsertStep(int index, TaskStep step)
        {
            step.transform.parent = transform;
            _steps.Insert(index, step);
        }

        public void RemoveStep(TaskStep step)
        {
            step.transform.parent = null;
            // Remove drops only the first occurrence. The transform is detached even if the step
            // was not in the list.
            _steps.Remove(step);
        }

        private float Internal_GetDuration()
        {
            float duration = 0;
            foreach (TaskStep step in Steps)
            {
                duration += step.Duration;
            }
            
            return duration;
        }
    }
}
