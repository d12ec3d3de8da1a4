/*
 * Serializable one-dimensional axis reading with a Delta, implementing IAxisState<float>. Its
 * implicit float conversion yields Value and drops Delta.
 */
using System;

namespace ELNERA.BaseVR {
    [Serializable]
    public struct SingleAxisState: IAxisState<float> {
        public float Value { get; set; }
        public float Delta { get; set; }

        public SingleAxisState(float value, float delta) {
            this.Value = value;
            this.Delta = delta;
        }

        public static implicit operator float(SingleAxisState axis) {
            return axis.Value;
        }
    }
}
