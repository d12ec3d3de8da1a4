/*
 * Passes whenever the referenced snap point's IsSnapped is true.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Condition/Interaction/SnapPointChecker")]
    public class SnapPointChecker : ConditionChecker
    {
        [SerializeField] private BaseSnapPoint _snapPoint;

        public override bool Check()
        {
            return _snapPoint.IsSnapped;
        }
    }
}
