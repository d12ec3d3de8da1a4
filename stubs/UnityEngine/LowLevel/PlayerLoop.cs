// Stand-in for UnityEngine.LowLevel.PlayerLoop: the current player loop is one system whose update
// runs one frame of the stand-in engine (StandInEngine.Step).
using System;

namespace UnityEngine.LowLevel
{
    public partial struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public UpdateFunction updateDelegate;
        public PlayerLoopSystem[] subSystemList;
    }

    public static partial class PlayerLoop
    {
        public static PlayerLoopSystem GetCurrentPlayerLoop()
        {
            return new PlayerLoopSystem { type = typeof(StandInEngine), updateDelegate = StandInEngine.Step };
        }
    }
}
