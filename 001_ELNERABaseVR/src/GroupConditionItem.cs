/*
 * One entry of a group check: runs its checker and flips the result when negate is set.
 */
using System;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [Serializable]
    public class GroupConditionItem
    {
        [SerializeField] private bool _negate;
        [SerializeField] private ConditionChecker _checker;

        public bool Check()
        {
            var check = _checker.Check();
            return _negate ? !check : check;
        }
    }
}
