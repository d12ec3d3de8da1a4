/*
 * Maps each EaseFunction value to a curve that reshapes a 0–1 progress value, and turns a pair of
 * ease-in/ease-out flags into one of those values. Evaluate looks the curve up in a static table,
 * so the result of GetEase can be passed straight to Evaluate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public static class EaseFunctions
    {
        /// <summary>
        /// Lookup used by Evaluate; an enum value with no entry here makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<EaseFunction, EaseFunctionDelegate> Functions =
            new Dictionary<EaseFunction, EaseFunctionDelegate>
            {
                { EaseFunction.Linear, Linear },
                { EaseFunction.EaseIn, EaseInQuad },
                { EaseFunction.EaseOut, EaseOutQuad },
                { EaseFunction.EaseInOut, EaseInOutQuad }
            };

        //https://easings.net/#
        //https://easings.net/#easeInOutQuad

        public static float EaseInOutQuad(float x)
        {
            // Quadratic on both halves, meeting at x=0.5 with value 0.5; e.g. x=0.75 gives 1 -
            // 0.5²/2 = 0.875.
            return x < 0.5 ? 2 * x * x : 1 - Mathf.Pow(-2 * x + 2, 2) / 2; 
        }

        public static float EaseOutQuad(float x)
        {
            // Mirror of EaseInQuad: fast start, slow finish; x=0.5 gives 0.75.
            return 1 - (1 - x) * (1 - x);
        }

        public static float EaseInQuad(float x)
        {
            return x * x;
        }

        public static float Linear(float x)
        {
            return x;
        }
        
        public static float Evaluate(float x, EaseFunction function)
        {
            return Functions[function].Invoke(x);
        }

        public static EaseFunction GetEase(bool easeIn, bool easeOut)
        {
            if (!easeIn && !easeOut) return EaseFunction.Linear;

            if (easeIn && easeOut) return EaseFunction.EaseInOut;

            // Exactly one flag is set here, so easeIn being false means easeOut is true.
            return !easeIn ? EaseFunction.EaseOut : EaseFunction.EaseIn;
        }
    }
}
