/*
 * Holds factories for the geometric predicates and triangle pools; by default they yield
 * RobustPredicates.Default and a new TrianglePool.
 */
using System;
using TriangleNet.Meshing.Algorithm;

namespace TriangleNet
{
    /// <summary>
    /// Triangle configuration.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        public Configuration()
            : this(() => RobustPredicates.Default, () => new TrianglePool())
        {
        }

        public Configuration(Func<IPredicates> predicates)
            : this(predicates, () => new TrianglePool())
        {
        }

        public Configuration(Func<IPredicates> predicates, Func<TrianglePool> trianglePool)
        {
            // Stored as factories, not instances, so with the default pool factory each call
            // yields a fresh TrianglePool.
            Predicates = predicates;
            TrianglePool = trianglePool;
        }

        public Func<IPredicates> Predicates { get; set; }

        public Func<TrianglePool> TrianglePool { get; set; }
    }
}
