/*
 * Represents one step of a procedure graph. It records which outgoing transition completed it, and
 * picks the first transition whose conditions all match. It raises async events when started,
 * completed, forwarded, reset or stepped back. Its lifecycle methods switch the IEventListener
 * conditions of its transitions on and off, and depth and description are derived by walking
 * ParentNodes.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
	public class ProcedureTask : NetworkedBehaviour
	{
		[SerializeField] private int _points = 1;
		[SerializeField]
		[FormerlySerializedAs("Id")] private string _id;
		[SerializeField]
		[FormerlySerializedAs("Description")] private string _description;

		[Tooltip("The conditions to complete this task")]
		[SerializeField] [FormerlySerializedAs("Transitions")]
		private List<StateMachineTransition> _transitions;

		[SerializeField] [FormerlySerializedAs("DefaultTransitionConditions")]
		private List<ConditionChecker> _defaultTransitionConditions;

		public string Id { get => _id; set => _id = value; }
		public string Name => name;
		public int Points => _points;
		public string Description { get; private set; }
		public List<StateMachineTransition> Transitions { get => _transitions; set => _transitions = value; }
		public List<ConditionChecker> DefaultTransitionConditions { get => _defaultTransitionConditions; set => _defaultTransitionConditions = value; }
		public AsyncEvent OnStart { get; } = new AsyncEvent();
		public AsyncEvent<int> OnComplete { get; } = new AsyncEvent<int>();


		public AsyncEvent<int> OnForward { get; } = new AsyncEvent<int>();
		public AsyncEvent<int> OnBack { get; } = new AsyncEvent<int>();
		public AsyncEvent OnReset { get; } = new AsyncEvent();
		public AsyncEvent<int> OnForwardComplete { get; } = new AsyncEvent<int>();

		/// <summary>
		/// A value of -1 means not complete; any value of 0 or more is the index in Transitions of
		/// the transition taken. The value is kept in sync through Sync in NetworkStart.
		/// </summary>
		private int _completeTransition = -1;
		/// <summary>
		/// Set by ProcedureGraph from the parents' heights.
		/// </summary>
		[HideInInspector] public int Height;
		[HideInInspector] public List<ProcedureTask> ParentNodes;

		private void Awake()
		{
			// The key is built from the GameObject name with "_Task" removed: "Open_Task" becomes
			// "{Text.Task.Open}".
			Description = ("{Text.Task." + this.Name.Replace("_Task", "") + "}").GetLocalizedText(true);
		}

		public bool IsComplete(out int transitionIndex)
		{
			transitionIndex = _completeTransition;
			return _completeTransition >= 0;
		}

		protected override void NetworkStart()
		{
			base.NetworkStart();
			Sync(() => _completeTransition, (int complete) => _completeTransition = complete);
		}

		public bool IsCurrentTask()
		{
			return ProcedureManager.Instance.IsCurrentTask(this);
		}

		/// <summary>
		/// Returns the index of the first parent that is complete, or -1 when none is.
		/// </summary>
		public int GetFromIndex()
		{
			for (int i = 0; i < ParentNodes.Count; i++)
			{
				if (ParentNodes[i].IsComplete(out _))
				{
					return i;
				}
			}

			return -1;
		}

		public StateMachineTransition FindTransition(ProcedureTask destination)
		{
			foreach (StateMachineTransition transition in _transitions)
			{
				if (transition.Destination == destination)
				{
					return transition;
				}
			}

			return null;
		}

		/// <summary>
		/// Transitions are checked in list order, so an earlier one wins when several match.
		/// </summary>
		public bool EvaluateCompletion(out int transitionIndex)
		{
			transitionIndex = -1;
			for (int i = 0; i < _transitions.Count; i++)
			{
				if (_transitions[i].MatchAllConditions())
				{
					transitionIndex = i;
					return true;
				}
			}

			return false;
		}

		public async UniTask MarkAsComplete(int transitionIndex)
		{
			_completeTransition = transitionIndex;
			Debug.Log(name + " Complete");
			// Listeners are switched off before OnComplete handlers run.
			IterateEvents(listener => { listener.IsListening = false; });
			await OnComplete.Invoke(transitionIndex);
		}

		public async UniTask ResetTask()
		{
			Debug.Log(name + " Reset");
			_completeTransition = -1;
			// Listeners stay off and are reset while OnReset handlers run, and are switched back
			// on only afterwards.
			IterateEvents(listener =>
			{
				listener.IsListening = false;
				listener.ResetEvent();
			});
			await OnReset.Invoke();
			IterateEvents(listener => { listener.IsListening = true; });
		}

		public async UniTask ForwardTask(int transitionIndex)
		{
			Debug.Log(name + " Forward");
			await OnForward.Invoke(transitionIndex);
		}

		public async UniTask StartTask()
		{
			Debug.Log(name + " Start");
			IterateEvents(listener => { listener.IsListening = true; });
			await OnStart.Invoke();
		}

		public async UniTask BackTask(int parentIndex)
		{
			Debug.Log(name + " Back");
			IterateEvents(listener => { listener.IsListening = false; });
			await OnBack.Invoke(parentIndex);
			// Cleared after the handlers run, so they still see this task as complete.
			_completeTransition = -1;
		}

		/// <summary>
		/// Roots have depth 1; any other task is one more than its shallowest parent, unlike
		/// Height, which follows the highest. Parents at depths 2 and 3 give 3. The whole chain is
		/// recomputed on each call.
		/// </summary>
		public int GetDepth()
		{
			if (ParentNodes.IsNullOrEmpty())
			{
				return 1;
			}

			int minDepth = ParentNodes[0].GetDepth();
			for (int i = 1; i < ParentNodes.Count; i++)
			{
				int parentDepth = ParentNodes[i].GetDepth();
				if (parentDepth < minDepth)
				{
					minDepth = parentDepth;
				}
			}

			return minDepth + 1;
		}

		/// <summary>
		/// Falls back to the first non-empty description found depth first through ParentNodes in
		/// list order, else an empty string.
		/// </summary>
		public string GetBestDescription()
		{
			string desc = Description;
			if (!string.IsNullOrEmpty(desc))
			{
				return desc;
			}

			if (ParentNodes.IsNullOrEmpty())
			{
				return string.Empty;
			}

			foreach (ProcedureTask node in ParentNodes)
			{
				string nodeDesc = node.GetBestDescription();
				if (!string.IsNullOrEmpty(nodeDesc))
				{
					return nodeDesc;
				}
			}

			return string.Empty;
		}

		public async UniTask ForwardComplete(int transitionIndex)
		{
			await OnForwardComplete.Invoke(transitionIndex);
		}

		/// <summary>
		/// Visits only conditions that implement IEventListener.
		/// </summary>
		private void IterateEvents(System.Action<IEventListener> action)
		{
			foreach (StateMachineTransition transition in Transitions)
			{
				foreach (ConditionChecker condition in transition.Conditions)
				{
					if (condition is IEventListener listener)
					{
						action.Invoke(listener);
					}
				}
			}
		}

		/// <summary>
		/// Stores the given lists themselves, not copies; ProcedureGraph.AddNodeToGraph later swaps
		/// them for new lists.
		/// </summary>
		public void SetupGraphNode(List<ProcedureTask> parentNodes, List<StateMachineTransition> childNodes, int height = -1)
		{
			this.ParentNodes = parentNodes;
			this._transitions = childNodes;
			this.Height = height;
		}

		public void SetupGraphNode(int height = -1)
		{
			this.ParentNodes = new List<ProcedureTask>();
			this._transitions = new List<StateMachineTransition>();
			this.Height = height;
		}
	}
}
