/*
 * Hands the whole check to the All call on a serialized BoolEvent, so the result is whatever that
 * collection reports.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Condition/BoolEventConditionChecker")]
    public class BoolEventConditionChecker : ConditionChecker
    {
        [SerializeField] private BoolEvent _conditions;

        public override bool Check()
        {
            return _conditions.All();
        }
    }
}
