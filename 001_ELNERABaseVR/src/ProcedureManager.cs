using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    public class ProcedureManager : NetworkedBehaviour
    {
        [SerializeField]
        private ProcedureGraph _graph;

        private static ProcedureManager _instance;
        private readonly Dictionary<string, TaskReport> _report = new();
        
        private string _currentStep;
        private bool _pendingActions;
        private bool _initialized;
        
        public event ProcedureTaskChangedDelegate OnChangeTask;

        /// <summary>
        /// Procedure graph, all work will be done based on the information on this procedure.
        /// </summary>
        public ProcedureGraph Graph => _graph;

        public static ProcedureManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<ProcedureManager>();
                }

                return _instance;
            }
        }

        public bool ThereAreMoreTasksForward => !GetCurrentTask().Transitions.IsNullOrEmpty();
        public bool ThereAreMoreTasksBack => !GetCurrentTask().ParentNodes.IsNullOrEmpty();
        public IReadOnlyDictionary<string, TaskReport> Reports => _report;
        
        protected override void NetworkStart()
        {
            base.NetworkStart();

            if (!IsOwner || Graph == null)
            {
                return;
            }

            SetupGraph(Graph);
        }

        /// <summary>
        /// Keep this method as a reference of the master client local method of the procedure machine.
        /// At each update the server will check if there are condition ready to switch to next task, if that's the case,
        /// will send the client to the next one.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (!IsOwner || _pendingActions || !_initialized)
            {
                return;
            }

            ProcedureTask current = GetCurrentTask();

            if (current.IsComplete(out int transitionIndex))
            {
                ExecuteAsyncAction(async () => await OnTaskComplete(current.Transitions[transitionIndex], ChangeTaskReason.Complete));
            }
            else if (current.EvaluateCompletion(out transitionIndex))
            {
                ExecuteAsyncAction(async () =>
                {
                    await current.MarkAsComplete(transitionIndex);

                    await OnTaskComplete(current.Transitions[transitionIndex], ChangeTaskReason.Complete);
                });
            }
        }

        /// <summary>
        /// Will setup the graph on the machine, this will search for the initial node from the graph, this node will be
        /// sent to be the current main task.
        /// </summary>
        /// <param name="procedureGraph"></param>
        public void SetupGraph(ProcedureGraph procedureGraph)
        {
            _graph = procedureGraph;
            _report.Clear();
            
            if (!IsOwner)
            {
                return;
            }
            
            SetCurrentTask(procedureGraph.GetRoot().Id, ChangeTaskReason.None);

            ExecuteAsyncAction(StartCurrentTask);
            
            _initialized = true;
        }

        /// <summary>
        /// Should be called from anywhere that finished anything from the task, this could be time, validation
        /// or remote interaction, doesn't matter, the task was deemed complete
        /// </summary>
        /// <param name="task"></param>
        /// <param name="deducePoints"></param>
        /// <param name="messages"></param>
        public void ReportTask(ProcedureTask task, float deducePoints, IReadOnlyList<string> messages)
        {
            string id = task.Id;
            
            if (!_report.TryGetValue(id, out TaskReport report))
            {
                report = new TaskReport(task);
                _report.Add(id, report);
            }
            
            report.AddEvaluation(deducePoints, messages);
        }

        public bool IsCurrentTask(ProcedureTask task)
        {
            return task.Id == _currentStep;
        }

        public ProcedureTask GetCurrentTask()
        {
            return GetTask(_currentStep);
        }

        public ProcedureTask GetTask(string taskId)
        {
            return Graph.FindNodeById(taskId);
        }

        public TaskBookmark[] GetBookmarks()
        {
            return Graph.Nodes
                .OrderBy(n => n.GetDepth())
                .FilterSelect(task => task.GetComponent<TaskBookmark>()).ToArray();
        }

        public void GoToTask(string taskId)
        {
            RPC(nameof(RPC_GoToTask), RpcTarget.MasterClient, taskId);
        }
        
        public void GoToNextTask()
        {
            RPC(nameof(RPC_GoToNextTask), RpcTarget.MasterClient);
        }

        public void GoToPreviousTask()
        {
            RPC(nameof(RPC_GoToPreviousTask), RpcTarget.MasterClient);
        }

        public void ResetTask(ProcedureTask task)
        {
            RPC(nameof(RPC_ResetTask), RpcTarget.MasterClient, task.Id);

        }

        /// <summary>
        /// Asynchronously executes any kind of action indicated by the first parameter.
        /// Also prevents any execution at the same time.
        /// </summary>
        /// <param name="action"></param>
        private async void ExecuteAsyncAction(Func<UniTask> action)
        {
            _pendingActions = true;
            try
            {
                await action();
            }
            finally
            {
                _pendingActions = false;
            }
        }

        /// <summary>
        /// Should be used when we know the id of the next task in the procedure and want to change directly to that one.
        /// </summary>
        /// <param name="taskId">Node that should be placed as current</param>
        private async UniTask Internal_GoToTask(string taskId)
        {
            ProcedureTask targetNode = Graph.FindNodeById(taskId);
            List<GraphPath> paths = Graph.FindPath(GetCurrentTask(), targetNode);

            if (paths.IsNullOrEmpty())
            {
                return;
            }

            GraphPath path = paths[0];

            foreach (PathMove move in path.Movements)
            {
                if (move.Forward)
                {
                    await NextTaskRoutine(move.Index);
                }
                else
                {
                    await PreviousTaskRoutine(move.Index);
                }
            }

            // Disposing nodes and edges.
            foreach (GraphPath p in paths)
            {
                p.Dispose();
            }
        }

        /// <summary>
        /// Routine to execute when a task is back from the current one
        /// </summary>
        /// <param name="parentIndex">Index of the parent node that will serve as previous task</param>
        private async UniTask PreviousTaskRoutine(int parentIndex)
        {
            ProcedureTask oldTask = GetCurrentTask();

            // NOTE: This behavior depends upon the inner workings of Reset and Back task, maybe the order will need a change.
            await ResetTaskRoutine();
            
            await oldTask.BackTask(parentIndex);

            if (!ThereAreMoreTasksBack)
            {
                return;
            }
            
            SetCurrentTask(oldTask.ParentNodes[parentIndex].Id, ChangeTaskReason.Back);
            
            ProcedureTask newTask = GetCurrentTask();

            await ResetTaskRoutine();

            await newTask.StartTask();
        }

        /// <summary>
        /// Routine to execute when asking to move to a next task
        /// </summary>
        /// <param name="transitionIndex">Index of the transition that will move to next task</param>
        private async UniTask NextTaskRoutine(int transitionIndex)
        {
            ProcedureTask current = GetCurrentTask();

            await current.ForwardTask(transitionIndex);
            await UniTask.WaitWhile(() =>
            {
                return !current.Transitions[transitionIndex].MatchAllConditions() && !current.IsComplete(out _);
            });

            await current.MarkAsComplete(transitionIndex);
            await current.ForwardComplete(transitionIndex);
            
            await OnTaskComplete(current.Transitions[transitionIndex], ChangeTaskReason.Forward);
        }

        private async UniTask ResetTaskRoutine()
        {
            ProcedureTask task = GetCurrentTask();

            await task.ResetTask();

            List<StateMachineTransition> transitions = task.Transitions;
            
            // Waits until all validation tasks have been resolved.
            await UniTask.WaitWhile(() => transitions.Any(t => t.Conditions.All()));
        }
        
        /// <summary>
        /// Called from the master client to every other guess while in the master client call we are asking to move to
        /// a certain task the id of that node will be given as argument.
        /// </summary>
        /// <param name="taskId">Argument to set manually to the graph as current</param>
        [PunRPC]
        private void RPC_GoToTask(string taskId)
        {
            if (!_pendingActions)
            {
                ExecuteAsyncAction(() => Internal_GoToTask(taskId));
            }
        }

        [PunRPC]
        private void RPC_ResetTask(string taskId)
        {
            if (taskId != _currentStep)
            {
                return;
            }
            
            if (!_pendingActions)
            {
                ExecuteAsyncAction(ResetTaskRoutine);
            }
        }
        
        [PunRPC]
        private void RPC_GoToNextTask()
        {
            if (GetCurrentTask().Transitions.Count > 1)
            {
                return;
            }
            
            if (!_pendingActions && ThereAreMoreTasksForward)
            {
                ExecuteAsyncAction(() => NextTaskRoutine(0));
            }
        }
        
        [PunRPC]
        private void RPC_GoToPreviousTask()
        {
            if (!_pendingActions && ThereAreMoreTasksBack)
            {
                int index = GetCurrentTask().GetFromIndex();
                ExecuteAsyncAction(() => PreviousTaskRoutine(index));
            }
        }

        [PunRPC]
        private void RPC_SetCurrentTask(string currentStep, ChangeTaskReason reason)
        {
            string previousStep = _currentStep;
            ProcedureTask prevTask = GetTask(previousStep);
    
            _currentStep = currentStep;

            OnChangeTask?.Invoke(prevTask, GetCurrentTask(), reason);

            if (reason == ChangeTaskReason.Complete && !_report.ContainsKey(previousStep))
            {
                ReportTask(prevTask, 0, new List<string>());
            }
        }

        /// <summary>
        /// Will update the rest of the clients with a new local value of the current stage.
        /// </summary>
        /// <param name="stepId">Set the id of the node to the main graph</param>
        /// <param name="reason">Which kind of newline are we changing</param>
        private void SetCurrentTask(string stepId, ChangeTaskReason reason)
        {
            RPC(nameof(RPC_SetCurrentTask), RpcTarget.AllBuffered, stepId, reason);
        }

        private async UniTask OnTaskComplete(StateMachineTransition transition, ChangeTaskReason reason)
        {
            SetCurrentTask(transition.Destination.Id, reason);
            
            await StartCurrentTask();
        }

        private async UniTask StartCurrentTask()
        {
            await GetCurrentTask().StartTask();
        }
    }
}
