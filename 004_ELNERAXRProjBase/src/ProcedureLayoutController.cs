using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Holds the procedure document's content (the children of this object): each task and step
    /// entry is clicked through its button and shown as current by its outline.
    /// </summary>
    public class ProcedureLayoutController : MonoBehaviour
    {
        private readonly Dictionary<ProcedureData, Outline> _highlights = new();
        private readonly Dictionary<TaskStep, ProcedureTask> _stepTasks = new();
        private ProcedureTask _currentTask;
        private TaskStep _currentStep;

        public event Action<TaskStep> OnClickStep;
        public event Action<ProcedureTask> OnClickTask;
        /// <summary>
        /// Raised each time the content has been rebuilt.
        /// </summary>
        public event Action OnUpdateContent;

        /// <summary>
        /// Removes the entries; they are destroyed at the end of the frame.
        /// </summary>
        public void Clear()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }

            _highlights.Clear();
            _stepTasks.Clear();
            _currentTask = null;
            _currentStep = null;
        }

        public void AddTask(ProcedureTask task, GameObject entry)
        {
            AddEntry(task, entry, () => OnClickTask?.Invoke(task));
        }

        public void AddStep(ProcedureTask task, TaskStep step, GameObject entry)
        {
            _stepTasks[step] = task;
            AddEntry(step, entry, () => OnClickStep?.Invoke(step));
        }

        public void UpdateContent()
        {
            OnUpdateContent?.Invoke();
        }

        /// <summary>
        /// Marks the step and its task as current; null unmarks the step and leaves the task.
        /// </summary>
        public void SetCurrentStep(TaskStep step)
        {
            Highlight(_currentStep, false);
            _currentStep = step;
            Highlight(step, true);

            if (step != null && _stepTasks.TryGetValue(step, out ProcedureTask task))
            {
                SetCurrentTask(task);
            }
        }

        public void SetCurrentTask(ProcedureTask task)
        {
            Highlight(_currentTask, false);
            _currentTask = task;
            Highlight(task, true);
        }

        private void AddEntry(ProcedureData data, GameObject entry, Action click)
        {
            entry.AddComponent<Button>().onClick.AddListener(() => click());
            Outline highlight = entry.AddComponent<Outline>();
            highlight.enabled = false;
            _highlights[data] = highlight;
        }

        private void Highlight(ProcedureData data, bool on)
        {
            if (data != null && _highlights.TryGetValue(data, out Outline highlight))
            {
                highlight.enabled = on;
            }
        }
    }
}
