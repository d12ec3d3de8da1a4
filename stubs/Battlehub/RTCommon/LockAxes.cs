// Stand-in for Battlehub RTCommon's LockAxes: on an object, the axes along or about which the
// handles may not move, turn or scale it.
using UnityEngine;

namespace Battlehub.RTCommon
{
    public class LockAxes : MonoBehaviour
    {
        public bool PositionX, PositionY, PositionZ;
        public bool RotationX, RotationY, RotationZ, RotationFree, RotationScreen;
        public bool ScaleX, ScaleY, ScaleZ;
    }
}
