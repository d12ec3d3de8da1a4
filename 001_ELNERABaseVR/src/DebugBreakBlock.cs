/*
 * Pauses the Unity editor when executed, via Debug.Break.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class DebugBreakBlock : SyncCodeBlock
    {
        protected override void Execute()
        {
            Debug.Break();
        }
    }
}
