/*
 * Marks the ProcedureTask on the same GameObject as a bookmark with an icon. Task and TaskId rely
 * on Awake having cached the task.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(ProcedureTask))]
    public class TaskBookmark : MonoBehaviour
    {
        [SerializeField] private Sprite _icon;

        public Sprite Icon => _icon;

        public string TaskId => _task.Id;

        public ProcedureTask Task => _task;


        private ProcedureTask _task;

        private void Awake()
        {
            _task = GetComponent<ProcedureTask>();
        }
    }
}
