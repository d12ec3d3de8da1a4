/*
 * Maps a LoopMode to a function that folds any progress value into the 0–1 range: clamp it, wrap
 * it around, or bounce it back and forth. The delegates are cached in static fields, so
 * GetFunction returns the same instances each call.
 */
using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class LoopFunctions
    {
        private static readonly Func<float, float> ClampFunc = Mathf.Clamp01;
        private static readonly Func<float, float> LoopFunc = Loop;
        private static readonly Func<float, float> PingPongFunc = PingPong;
        
        public static float GetProgress(this LoopMode mode, float progress)
        {
            return Evaluate(mode, progress);
        }

        public static float Evaluate(LoopMode mode, float progress)
        {
            return GetFunction(mode).Invoke(progress);
        }
        
        public static Func<float, float> GetFunction(LoopMode mode)
        {
            if (mode == LoopMode.Clamp) return ClampFunc;
            if (mode == LoopMode.Loop) return LoopFunc;

            // Every mode other than Clamp and Loop, including None, falls through to ping-pong.
            return PingPongFunc;
        }

        static float PingPong(float progress)
        {
            // Bounces between 0 and 1; 1.3 gives 0.7 and 2.3 gives 0.3.
            return Mathf.PingPong(progress, 1);
        }
        
        static float Loop(float progress)
        {
            // Wraps around; 1.3 gives 0.3 and -0.25 gives 0.75.
            return Mathf.Repeat(progress, 1);
        }
    }
}
