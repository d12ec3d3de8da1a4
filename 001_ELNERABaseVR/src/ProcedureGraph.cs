/*
 * Keeps a directed graph of ProcedureTask components, each on a child GameObject, in the Nodes
 * list, linked by StateMachineTransition objects with a ParentNodes back-list on each destination.
 * Adding, connecting and removing nodes find both ends by Id, and each edit ends by recomputing
 * every node's Height as its depth below the roots. FindPath walks the graph depth-first to
 * collect every route between two tasks in pooled GraphPath objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class ProcedureGraph : MonoBehaviour
	{
		[SerializeField] private string _description;

		public string Description => _description;

		/// <summary>
		/// Returns null when both arguments are the same object; otherwise the list is empty when
		/// no route exists.
		/// </summary>
		public List<GraphPath> FindPath(ProcedureTask origin, ProcedureTask destination)
		{
			if (origin == destination)
			{
				return null;
			}

			var paths = new List<GraphPath>();
			FindPath(GraphPath.Get(), origin, destination, paths);
			return paths;
		}

		/// <summary>
		/// Each branch gets its own copy of the path; a branch reaching the destination keeps its
		/// path in the list, and every other path is disposed once its branches are explored.
		/// </summary>
		public void FindPath(GraphPath path, ProcedureTask origin, ProcedureTask destination, List<GraphPath> paths)
		{
			if (origin.Id == destination.Id)
			{
				paths.Add(path);
				return;
			}

			for (int i = 0; i < origin.Transitions.Count; i++)
			{
				// Forward moves skip tasks already on the path, so cycles end.
				if (!path.Visited(origin.Transitions[i].Destination))
				{
					var newPath = GraphPath.Get(path);
					newPath.AddMove(origin, true, i);
					FindPath(newPath, origin.Transitions[i].Destination, destination, paths);
				}
			}

			// Moves back to completed parents are tried only while the path has not moved forward
			// and the first route found, if any, is not forward-only.
			bool movedForward = path.MovedForward;
			bool forwardOnly = !paths.IsEmpty() && paths[0].ForwardOnly;

			if (!movedForward && !forwardOnly)
			{
				for (int i = 0; i < origin.ParentNodes.Count; i++)
				{
					if (origin.ParentNodes[i].IsComplete(out _))
					{
						GraphPath newPath = GraphPath.Get(path);
						newPath.AddMove(origin, false, i);
						FindPath(newPath, origin.ParentNodes[i], destination, paths);
					}
				}
			}

			path.Dispose();
		}

		public ProcedureTask GetRoot()
		{
			// Throws IndexOutOfRangeException when no task is parentless.
			return GetRoots()[0];
		}

		public ProcedureTask[] GetRoots()
		{
			return Nodes.FindAll(x => x.ParentNodes.Count == 0).ToArray();
		}

		public ProcedureTask FindNodeById(string id)
		{
			foreach (ProcedureTask node in Nodes)
			{
				if (node.Id == id)
				{
					return node;
				}
			}

			return null;
		}

		public ProcedureTask FindNodeByName(string nodeName)
		{
			foreach (ProcedureTask node in Nodes)
			{
				if (node.name == nodeName)
				{
					return node;
				}
			}

			return null;
		}

		public ProcedureTask AddNode(List<ProcedureTask> parentNodes, List<StateMachineTransition> childNodes, int height = -1)
		{
			ProcedureTask node = CreateNodeGameObject();
			node.SetupGraphNode(parentNodes, childNodes, height);
			AddNodeToGraph(node);
			return node;
		}

		public ProcedureTask AddNode(int height = -1)
		{
			ProcedureTask node = CreateNodeGameObject();
			node.SetupGraphNode(height);
			AddNodeToGraph(node);
			return node;
		}

		private ProcedureTask CreateNodeGameObject()
		{
			var go = new GameObject();
			var node = go.AddComponent<ProcedureTask>();
			node.gameObject.name = "NewGraph_Task";
			go.transform.parent = this.transform;
			return node;
		}

		private void AddNodeToGraph(ProcedureTask node)
		{
			// The lists set by SetupGraphNode are set aside and rebuilt through CreateConnection
			// once the node is in Nodes and has its Id, since CreateConnection finds both ends by
			// Id.
			node.Height = 0;
			List<ProcedureTask> parentNodes = node.ParentNodes;
			List<StateMachineTransition> childNodes = node.Transitions;
			node.ParentNodes = new List<ProcedureTask>();
			node.Transitions = new List<StateMachineTransition>();
			this.Nodes.Add(node);
			node.Id = Guid.NewGuid().ToString();
			for (int i = 0; i < parentNodes.Count; i++)
			{
				ProcedureTask foundNode = FindNodeById(parentNodes[i].Id);
				CreateConnection(foundNode, node);
			}

			for (int i = 0; i < childNodes.Count; i++)
			{
				ProcedureTask foundNode = FindNodeById(childNodes[i].Destination.Id);
				CreateConnection(node, foundNode);
			}

			RecalculateHeights();
		}

		public void CreateConnection(ProcedureTask a, ProcedureTask b)
		{
			// A second link from a to the same b is ignored, though heights are still recomputed.
			a = FindNodeById(a.Id);
			b = FindNodeById(b.Id);
			if (a.Transitions.All(t => t.Destination.Id != b.Id))
			{
				a.Transitions.Add(StateMachineTransition.Create(a, b));
				b.ParentNodes.Add(a);
			}

			RecalculateHeights();
		}

		private void RemoveTransitions(List<StateMachineTransition> transitions, ProcedureTask node)
		{
			for (int m = 0; m < transitions.Count; m++)
			{
				var transition = transitions[m];
				if (transition.Destination.Id == node.Id)
				{
					transitions.RemoveAt(m);
					DestroyImmediate(transition.gameObject);
					// Stepping back keeps the element that moved into slot m from being skipped.
					m--;
				}
			}
		}

		public void RemoveConnection(ProcedureTask a, ProcedureTask b)
		{
			RemoveTransitions(a.Transitions, b);
			b.ParentNodes.RemoveAll(x => x.Id == a.Id);
			RecalculateHeights();
		}

		public void RemoveNode(ProcedureTask node)
		{
			node = FindNodeById(node.Id);
			// Children drop this node from their parent lists and parents lose their transitions
			// to it before it is removed and destroyed.
			for (int i = 0; i < node.Transitions.Count; i++)
			{
				FindNodeById(node.Transitions[i].Destination.Id).ParentNodes.RemoveAll(x => x.Id == node.Id);
			}

			for (int i = 0; i < node.ParentNodes.Count; i++)
			{
				ProcedureTask foundNode = FindNodeById(node.ParentNodes[i].Id);
				RemoveTransitions(foundNode.Transitions, node);
			}

			this.Nodes.Remove(node);
			DestroyImmediate(node.gameObject);
			RecalculateHeights();
		}

		public List<ProcedureTask> Nodes = new List<ProcedureTask>();

		public void RecalculateHeights()
		{
			var checkedNodes = new List<ProcedureTask>();
			// Heights are zeroed first because RecalculateHeight never resets a root, and the
			// shared visited list computes each node once.
			Nodes.ForEach(x => x.Height = 0);
			foreach (var node in Nodes)
			{
				RecalculateHeight(node, checkedNodes);
			}
		}

		public void RecalculateHeight(ProcedureTask node, List<ProcedureTask> visited)
		{
			// The visited list stops recursion on cycles and on shared ancestors; a parent first
			// reached through a cycle counts with the height it has so far.
			if (visited.Contains(node))
			{
				return;
			}

			visited.Add(node);
			// A root stays at 0. Any other node gets one more than its highest parent; for parents
			// at 0 and 2 it becomes 3.
			int highestHeight = -1;
			for (int i = 0; i < node.ParentNodes.Count; i++)
			{
				RecalculateHeight(node.ParentNodes[i], visited);
				var parentHeight = node.ParentNodes[i].Height;
				if (parentHeight > highestHeight)
				{
					highestHeight = parentHeight;
					node.Height = parentHeight + 1;
				}
			}
		}

		public int[] GenerateHeightMap()
		{
			// Heights 0, 1, 1 and 2 give [1, 2, 1]; an empty Nodes list gives [0].
			int maxHeight = 0;
			Nodes.ForEach(x =>
			{
				if (x.Height > maxHeight)
				{
					maxHeight = x.Height;
				}
			});
			var heightMap = new int[maxHeight + 1];
			Nodes.ForEach(x => { heightMap[x.Height]++; });
			return heightMap;
		}
	}
}
