/*
 * Receives XRAnimation objects dropped onto a group row in the procedure timeline. The animations
 * become TaskSteps. On a procedure row they are wrapped in one new task; on a task row they are
 * added to that task one by one. Both go through ProceduresUIManager.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class ProcedureGroupDrawerDropReceiver : GroupDrawerDropReceiver
    {
        [Inject] private ProceduresUIManager _proceduresUIManager;

        public override bool CanDrop(IReadOnlyList<Transform> draggableObjects)
        {
            // All is true for an empty list, so an empty drop is accepted; on a procedure row it
            // then adds a task with no steps.
            return draggableObjects.All(t => t.TryGetComponent<XRAnimation>(out _));
        }

        public override void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            var steps = draggableObjects
                .FilterSelect(t => t.GetComponent<XRAnimation>())
                .Select(anim => ProcedureUtil.Create<TaskStep>().SetTarget(anim))
                .ToArray();

            switch (Target)
            {
                case XRProcedure procedure:
                    var task = ProcedureUtil.Create<ProcedureTask>();
                    task.AddStep(steps);
                    _proceduresUIManager.AddTask(task);
                    break;
                case ProcedureTask targetTask:
                    foreach (var step in steps)
                        _proceduresUIManager.AddStep(step, targetTask);
                    break;
                // Any other kind of target is ignored, and the steps built above are discarded.
                default:
                    return;
            }
        }
    }
}
