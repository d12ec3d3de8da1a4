using System;
using System.Collections.Generic;

namespace ELNERA.BaseNetworking
{
    /// <summary>A shared value that the other clients smooth between the samples they receive.</summary>
    public interface IInterpolation
    {
        object Read();
        void Receive(object value, float time);
        void Update(float now);
    }

    /// <summary>
    /// Smooths a shared value on the clients that don't own it: the samples received are played
    /// back Delay seconds late, each moment blended (with the given lerp) between the two samples
    /// around it, so the value moves evenly between network updates.
    /// </summary>
    public class SplineInterpolation<T> : IInterpolation
    {
        private const int MaxSamples = 8;

        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly List<(float Time, T Value)> _samples = new List<(float, T)>();

        public SplineInterpolation(Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, float delay)
        {
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            Delay = delay;
        }

        public float Delay { get; }

        public object Read() => _getter();

        public void Receive(object value, float time)
        {
            _samples.Add((time, (T)value));
            if (_samples.Count > MaxSamples) _samples.RemoveAt(0);
        }

        /// <summary>Writes the value as it was Delay seconds before now; before the first sample nothing is written.</summary>
        public void Update(float now)
        {
            if (_samples.Count == 0) return;
            var time = now - Delay;
            var next = _samples.FindIndex(s => s.Time >= time);
            if (next < 0)
            {
                _setter(_samples[_samples.Count - 1].Value);
            }
            else if (next == 0)
            {
                _setter(_samples[0].Value);
            }
            else
            {
                var (fromTime, from) = _samples[next - 1];
                var (toTime, to) = _samples[next];
                _setter(_lerp(from, to, (time - fromTime) / (toTime - fromTime)));
            }
        }
    }
}
