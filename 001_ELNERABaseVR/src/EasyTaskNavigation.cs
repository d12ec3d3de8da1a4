/*
 * Gives keyboard navigation through the procedure. Once Photon reports the client in a room with
 * its message queue running, it jumps to the starting task. After that the right and left arrows
 * step through tasks and R returns to the graph root.
 */
using Cysharp.Threading.Tasks;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class EasyTaskNavigation : MonoBehaviour
    {
        [SerializeField] private ProcedureTask _startingTask;
        
        private void Awake()
        {
            // Unity calls neither Start nor Update on a disabled component, so nothing here runs
            // until other code enables it.
            this.enabled = false;
        }

        private async void Start()
        {
            await UniTask.WaitUntil(() => PhotonNetwork.InRoom && PhotonNetwork.IsMessageQueueRunning);
            
            if (_startingTask != null)
            {
                GoToTask(_startingTask);
            }
        }

        private void GoToTask(ProcedureTask task)
        {
            ProcedureManager.Instance.GoToTask(task.Id);
        }
        
        private void Restart()
        {
            var manager = ProcedureManager.Instance;
            // Goes back to the task at the root of the manager's graph.
            manager.GoToTask(manager.Graph.GetRoot().Name);
        }

        private void Update()
        {
            var manager = ProcedureManager.Instance;
            
            // If both arrows are pressed in the same frame, Right wins; R is checked on its own
            // and can fire in the same frame.
            if (Input.GetKeyDown(KeyCode.RightArrow) && manager.ThereAreMoreTasksForward)
            {
                manager.GoToNextTask();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) && manager.ThereAreMoreTasksBack)
            {
                manager.GoToPreviousTask();
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                Restart();
            }
        }
    }
}
