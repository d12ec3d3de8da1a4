/*
 * Plays a procedure step by step. It exposes the steps, the current task and step, autoplay, the
 * animation player used, change events, and moving or seeking between steps.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace ELNERA.XRProjBase
{
    public interface IProceduresPlayer : ITimelinePlayer<XRProcedure>
    {
        IReadOnlyList<StepInfo> Steps { get; }
        ProcedureTask CurrentTask { get; }
        TaskStep CurrentStep { get; }
        bool AutoPlay { get; set; }
        AnimationPlayer AnimationPlayer { get; }
        UnityEvent<TaskStep> OnChangeStep { get; }
        UnityEvent<ProcedureTask> OnChangeTask { get; }

        void SeekTo(TaskStep step);
        void Next();
        void Previous();
        void OnDataChanged();
    }
}
