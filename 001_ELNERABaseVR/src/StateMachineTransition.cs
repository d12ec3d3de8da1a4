/*
 * An edge from a task to Destination that is taken when its conditions list passes All().
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
	public class StateMachineTransition : MonoBehaviour
	{
		[SerializeField] [FormerlySerializedAs("Conditions")]
		private List<ConditionChecker> _conditions;

		[SerializeField] [FormerlySerializedAs("Destination")]
		private ProcedureTask _destination;

		public List<ConditionChecker> Conditions { get => _conditions; set => _conditions = value; }

		public ProcedureTask Destination { get => _destination; set => _destination = value; }

		/// <summary>
		/// The new GameObject sits under the source task, and Conditions references the source's
		/// DefaultTransitionConditions list, so transitions created this way share that one list.
		/// </summary>
		public static StateMachineTransition Create(ProcedureTask from, ProcedureTask to)
		{
			var go = new GameObject("Transition");
			var controller = go.AddComponent<StateMachineTransition>();
			controller.Destination = to;
			controller.Conditions = from.DefaultTransitionConditions;
			if (from)
			{
				go.transform.parent = from.transform;
			}

			return controller;
		}

		public StateMachineTransition(ProcedureTask destination)
		{
			Destination = destination;
		}

		public bool MatchAllConditions()
		{
			return this.Conditions.All();
		}
	}
}
