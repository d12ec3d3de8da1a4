/*
 * Scores one ProcedureTask through the TaskEvaluationUnit components under this object. It
 * subscribes to the manager's task change event in Awake, and only the client MeetingUtils grants
 * authority in the current Photon room acts on it. Entering the task starts every unit and
 * evaluates OnStartTask units at once; leaving it stops every unit, and only on completion are
 * OnCompleteTask units evaluated and the errors and points of failed units sent to ReportTask.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TaskEvaluation : MonoBehaviour
    {
        [SerializeField] private ProcedureTask _task;
        
        private TaskEvaluationUnit[] _units;
        public ProcedureTask Task => _task;
        public TaskEvaluationUnit[] Units => _units;

        private ProcedureManager Manager => ProcedureManager.Instance;
        private bool IsInstructor => MeetingUtils.CheckAuthority(PhotonNetwork.CurrentRoom);
        
        private void Awake()
        {
            _units = GetComponentsInChildren<TaskEvaluationUnit>();
            Manager.OnChangeTask += OnChangeTask;
        }

        private void OnChangeTask(ProcedureTask from, ProcedureTask to, ChangeTaskReason reason)
        {
            if (!IsInstructor)
                return;

            if(to == _task)
            {
                foreach (var unit in _units)
                {
                    // OnStartTask units are evaluated once on entry, right after
                    // StartEvaluation.
                    unit.StartEvaluation();
                    if (unit.Mode == TaskEvaluationMode.OnStartTask)
                    {
                        unit.EvaluateAndReportError();
                    }
                }
            }
            else if (from == _task)
            {
                // Sum of Points over units with a reported error; failed units worth 2 and 3 give
                // 5.
                var discount = 0f;
                var errors = new List<string>();
                foreach (var unit in _units)
                {
                    if (reason == ChangeTaskReason.Complete)
                    {
                        if (unit.Mode == TaskEvaluationMode.OnCompleteTask)
                        {
                            unit.EvaluateAndReportError();
                        }

                        if (unit.ErrorReported)
                        {
                            errors.Add(GetErrorMessage(unit));
                            discount += unit.Points;
                        }
                    }
                    
                    // Runs whatever the reason, so a task left without completing still stops its
                    // units but reports nothing.
                    unit.StopEvaluation();
                }

                if (reason == ChangeTaskReason.Complete)
                {
                    Manager.ReportTask(_task, discount, errors);
                }
            }
        }

        public string GetErrorMessage(TaskEvaluationUnit unit)
        {
            // Builds a localization key from the task name without "_Task" and the unit's
            // GameObject name; task Wash_Task and unit Gloves give {Text.Evaluation.Wash.Gloves},
            // shown with "(-N)".
            var message = "{Text.Evaluation." + _task.Name.Replace("_Task", "") + "." + unit.name + "}";
            return $"{message.GetLocalizedText()} (-{unit.Points})";
        }

        
        private void AddEvaluationUnit()
        {
            var evaluationUnit = new GameObject("Unit")
            {
                transform = { parent = transform },
            };
            
            evaluationUnit.transform.Zero();

            evaluationUnit.AddComponent<TaskEvaluationUnit>();
        }

        private void OnValidate()
        {
            if (_task != null)
            {
                // Keeps the object name matched to the task, so Wash_Task becomes Wash_Evaluation.
                name = _task.name.Replace("_Task", "_Evaluation");
            }
        }
    }
}
