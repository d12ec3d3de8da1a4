/*
 * Serializable per-axis setting pairing a constraint mode with a two-number limit range.
 */
using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [Serializable]
    public class AxisInfo
    {
        public ConstrainMode Mode;
        public Vector2 Limits;
    }
}
