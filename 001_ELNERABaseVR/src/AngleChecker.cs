/*
 * Passes or fails by taking the angle in degrees between the forward axes of two transforms and
 * comparing it with a configured threshold, using the selected comparison method.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Condition/AngleChecker")]
    public class AngleChecker : ConditionChecker
    {
        [SerializeField] private Transform _from;
        [SerializeField] private Transform _to;
        
        [SerializeField] private NumberComparisonMethod _method = NumberComparisonMethod.LessOrEqual;
        [FormerlySerializedAs("_maxAngle")] [SerializeField] private float _angle = 30;

        public override bool Check()
        {
            return ComparisonUtils.Compare(Vector3.Angle(_from.forward, _to.forward), _angle, _method);
        }
    }
}
