/*
 * Records paths through a procedure graph as lists of PathMove steps, each naming the node moved
 * from, the direction and an index. GraphPath objects come only from a private static pool: Get
 * hands out a free instance or creates one, Get(fromPath) copies another path's flags and moves
 * into it, and Dispose clears the path and marks it free. Callers must dispose each path they take
 * and stop using it afterward, since the same object is handed out again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public struct PathMove
    {
        public ProcedureTask From;
        public bool Forward;
        public int Index;

        public PathMove(ProcedureTask from, bool forward, int index)
        {
            From = from;
            Forward = forward;
            Index = index;
        }

        public override string ToString()
        {
            return $"Forward: {Forward}, Index: {Index}";
        }
    }

    public class GraphPath
    {
        private static int _instances;

        public bool MovedForward { get; private set; }
        /// <summary>
        /// Starts true and turns false after any backward move, while MovedForward turns true after
        /// any forward move; Dispose restores both defaults.
        /// </summary>
        public bool ForwardOnly { get; private set; } = true; 
        
        public List<PathMove> Movements { get; private set; }

        /// <summary>
        /// Checks only the From node of each move, so a node reached but never left counts as not
        /// visited.
        /// </summary>
        public bool Visited(ProcedureTask node)
        {
            foreach (var move in Movements)
            {
                if (move.From == node) return true;
            }

            return false;
        }

        private GraphPath()
        {
            Movements = new List<PathMove>();
        }

        private void Setup(GraphPath fromPath)
        {
            MovedForward = fromPath.MovedForward;
            ForwardOnly = fromPath.ForwardOnly;
            Movements.AddRange(fromPath.Movements);
        }

        public void AddMove(ProcedureTask from, bool forward, int index)
        {
            if (forward) MovedForward = true;
            else ForwardOnly = false;
            
            Movements.Add(new PathMove(from, forward, index));
        }

        public void Clear()
        {
            Movements.Clear();
        }

        public static GraphPath Get()
        {
            return GraphPathPool.Get();
        }

        public static GraphPath Get(GraphPath fromPath)
        {
            return GraphPathPool.Get(fromPath);
        }

        public void Dispose()
        {
            GraphPathPool.Dispose(this);
        }

        public override string ToString()
        {
            return Movements.ListString();
        }

        private static class GraphPathPool
        {
            static readonly List<GraphPath> Paths = new List<GraphPath>();
            static readonly List<bool> Used = new List<bool>();

            public static GraphPath Get(GraphPath fromPath)
            {
                var newPath = Get();
                // Dispose clears every returned path, so a free path still holding moves stops
                // here with an exception.
                if (!newPath.Movements.IsEmpty())
                {
                    throw new System.Exception("Path movements should've been cleaned before disposing");
                }

                newPath.Setup(fromPath);
                return newPath;
            }

            public static GraphPath Get()
            {
                for (int i = 0; i < Paths.Count; i++)
                {
                    if (!Used[i])
                    {
                        Used[i] = true;
                        return Paths[i];
                    }
                }

                var newPath = new GraphPath();
                Paths.Add(newPath);
                Used.Add(true);

                return newPath;
            }

            public static void Dispose(GraphPath path)
            {
                path.Clear();
                path.MovedForward = false;
                path.ForwardOnly = true;
                // IndexOf compares references, and Used shares indexes with Paths, so this frees
                // exactly that path's slot.
                int index = Paths.IndexOf(path);
                Used[index] = false;
            }
        }
    }
}
