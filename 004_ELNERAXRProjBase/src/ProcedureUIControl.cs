using UnityEngine;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A view of the procedures player: it hears the player open and close a procedure and change
    /// its current task and step.
    /// </summary>
    public abstract class ProcedureUIControl : MonoBehaviour
    {
        [Inject]
        private IProceduresPlayer _player;

        protected IProceduresPlayer Player => _player;

        protected virtual void Awake()
        {
            _player.OnOpen.AddListener(OnOpen);
            _player.OnClose.AddListener(OnClose);
            _player.OnChangeTask.AddListener(OnChangeTask);
            _player.OnChangeStep.AddListener(OnChangeStep);
        }

        protected virtual void OnOpen(XRProcedure clip)
        {
        }

        protected virtual void OnClose()
        {
        }

        protected abstract void OnChangeTask(ProcedureTask task);
        protected abstract void OnChangeStep(TaskStep step);
    }
}
