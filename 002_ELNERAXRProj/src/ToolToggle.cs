/*
 * Serializable pair that links a runtime editor tool to the UI Toggle standing for it.
 */
using System;
using Battlehub.RTCommon;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [Serializable]
    public struct ToolToggle
    {
        public RuntimeTool Tool;
        public Toggle Toggle;
    }
}
