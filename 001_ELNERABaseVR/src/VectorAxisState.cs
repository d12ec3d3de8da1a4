/*
 * Two-dimensional counterpart of the float axis state, holding a Vector2 reading and a Delta
 * vector and implementing IAxisState<Vector2>. The implicit Vector2 conversion returns only Value.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseVR {
    [Serializable]
    public struct VectorAxisState: IAxisState<Vector2> {
        public Vector2 Value { get; set; }
        public Vector2 Delta { get; set; }

        public VectorAxisState(Vector2 value, Vector2 delta) {
            this.Value = value;
            this.Delta = delta;
        }

        public static implicit operator Vector2(VectorAxisState axis) {
            return axis.Value;
        }
    }
}
