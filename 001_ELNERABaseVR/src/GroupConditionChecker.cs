/*
 * Combines a list of optionally negated checkers with All or Any logic, chosen by mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Condition/GroupConditionChecker")]
    public class GroupConditionChecker : ConditionChecker
    {
        [SerializeField] private List<GroupConditionItem> _conditions;

        [SerializeField] private GroupCheckMode _mode;

        public override bool Check()
        {
            // Starts true for All and false for Any, so an empty list passes in All mode and fails
            // in Any mode. Every item is evaluated with no early exit, and any mode other than
            // these two returns false.
            var check = _mode == GroupCheckMode.All;
            foreach (var item in _conditions)
            {
                var checking = item.Check();
                switch (_mode)
                {
                    case GroupCheckMode.All: check &= checking;
                        break;
                    case GroupCheckMode.Any: check |= checking;
                        break;
                }
            }

            return check;
        }
    }
}
