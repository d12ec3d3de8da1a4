/*
 * Edits a ProcedureGraph of ProcedureTask nodes joined by StateMachineTransition objects, keeping
 * both sides of each link in step: the parent's Transitions and the child's ParentNodes. One
 * shared instance is pointed at a graph through GetBuilderFor or SetupGraph, and later edits act
 * on that graph, so that call must come first. Nodes are matched by their Id strings through
 * Graph.FindNodeById. Each add, connect or remove ends by recomputing every Height as a depth from
 * the roots, which GenerateHeightMap counts per level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class GraphBuilder : Singleton<GraphBuilder>
    {
        public ProcedureGraph Graph;

        public void SetupGraph(ProcedureGraph graph)
        {
            Graph = graph;
        }

        /// <summary>
        /// Retargets the one shared instance, so any earlier holder of the builder now edits this
        /// graph too.
        /// </summary>
        public static GraphBuilder GetBuilderFor(ProcedureGraph graph)
        {
            Instance.SetupGraph(graph);
            return Instance;
        }

        public ProcedureTask AddNode(List<ProcedureTask> parentNodes, List<StateMachineTransition> childNodes,
            int height = -1)
        {
            var node = CreateNodeGameObject();
            node.SetupGraphNode(parentNodes, childNodes, height);
            AddNodeToGraph(node);
            return node;
        }

        public ProcedureTask AddNode(int height = -1)
        {
            var node = CreateNodeGameObject();
            node.SetupGraphNode(height);
            AddNodeToGraph(node);
            return node;
        }

        private ProcedureTask CreateNodeGameObject()
        {
            var nodeGO = new GameObject();
            var node = nodeGO.AddComponent<ProcedureTask>();
            node.gameObject.name = "NewGraph_Task";
            nodeGO.transform.parent = Graph.transform;
            return node;
        }

        private void AddNodeToGraph(ProcedureTask node)
        {
            // Reset to 0 so the node starts from the root level before RecalculateHeights runs.
            node.Height = 0;
            // The lists filled by SetupGraphNode are set aside and replaced by empty ones, so each
            // link is rebuilt through CreateConnection, which fills both sides and skips
            // duplicates.
            var parents = node.ParentNodes;
            var children = node.Transitions;

            node.ParentNodes = new List<ProcedureTask>();
            node.Transitions = new List<StateMachineTransition>();

            Graph.Nodes.Add(node);

            // The Id is set before connecting because CreateConnection looks this node up by Id.
            node.Id = Guid.NewGuid().ToString();

            for (var i = 0; i < parents.Count; i++)
            {
                var parent = Graph.FindNodeById(parents[i].Id);
                CreateConnection(parent, node);
            }

            for (var i = 0; i < children.Count; i++)
            {
                var child = Graph.FindNodeById(children[i].Destination.Id);
                CreateConnection(node, child);
            }

            RecalculateHeights();
        }

        public void CreateConnection(ProcedureTask a, ProcedureTask b)
        {
            a = Graph.FindNodeById(a.Id);
            b = Graph.FindNodeById(b.Id);

            // Adds the link only when a has no transition to b yet, so a repeated call leaves both
            // lists unchanged.
            if (a.Transitions.All(t => t.Destination.Id != b.Id))
            {
                a.Transitions.Add(StateMachineTransition.Create(a, b));
                b.ParentNodes.Add(a);
            }

            RecalculateHeights();
        }

        /// <summary>
        /// Steps back after each removal so the element that shifted into slot i is checked too.
        /// </summary>
        private void RemoveTransitions(List<StateMachineTransition> transitions, ProcedureTask node)
        {
            for (var i = 0; i < transitions.Count; i++)
            {
                var t = transitions[i];
                if (t.Destination.Id == node.Id)
                {
                    transitions.RemoveAt(i);
                    UnityEngine.Object.DestroyImmediate(t.gameObject);
                    i--;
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
            node = Graph.FindNodeById(node.Id);

            // Detaches the node from both sides before destroying it: children drop it from
            // ParentNodes, and parents lose the transitions that lead to it.
            for (var t = 0; t < node.Transitions.Count; t++)
            {
                Graph.FindNodeById(node.Transitions[t].Destination.Id)
                    .ParentNodes.RemoveAll(x => x.Id == node.Id);
            }

            for (var p = 0; p < node.ParentNodes.Count; p++)
            {
                var parent = Graph.FindNodeById(node.ParentNodes[p].Id);
                RemoveTransitions(parent.Transitions, node);
            }


            Graph.Nodes.Remove(node);
            UnityEngine.Object.DestroyImmediate(node.gameObject);

            RecalculateHeights();
        }

        public void RecalculateHeights()
        {
            var visited = new List<ProcedureTask>();
            Graph.Nodes.ForEach(x => x.Height = 0);
            var roots = Graph.GetRoots();
            foreach (var n in roots)
            {
                RecalculateHeight(n, ref visited);
            }
        }

        /// <summary>
        /// The shared visited list lets each node be entered once, at the depth of the first path
        /// reaching it, and also ends cycles. Example: A links to B and C, and C links to B; if A's
        /// transition to B comes first, B gets 1 and A→C→B is skipped, but if C comes first, B gets
        /// 2.
        /// </summary>
        public void RecalculateHeight(ProcedureTask node, ref List<ProcedureTask> visited, int height = 0)
        {
            if (visited.Contains(node))
            {
                return;
            }

            visited.Add(node);

            if (node.Height < height)
            {
                node.Height = height;
            }

            foreach (var child in node.Transitions)
            {
                RecalculateHeight(child.Destination, ref visited, height + 1);
            }
        }

        public int[] GenerateHeightMap()
        {
            var maxHeight = 0;
            Graph.Nodes.ForEach(x =>
            {
                if (x.Height > maxHeight)
                {
                    maxHeight = x.Height;
                }
            });

            // Index is a height, value the node count there; heights 0,1,1,2 give [1,2,1], and no
            // nodes give [0].
            var heightMap = new int[maxHeight + 1];

            Graph.Nodes.ForEach(x => { heightMap[x.Height]++; });

            
            return heightMap;
        }
    }
}
