/*
 * Reports the current result of IsTouching on the referenced snap point at each Check.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Conditions/Interaction/SnapPointIsTouchingChecker")]
    public class SnapPointIsTouchingChecker : ConditionChecker
    {
        [SerializeField] private BaseSnapPoint _snap;
        
        public override bool Check()
        {
            return _snap.IsTouching();
        }
    }
}
