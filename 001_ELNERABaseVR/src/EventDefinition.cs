/*
 * A named, serializable group of condition checkers. It counts as complete when every checker
 * holds, so an empty group is complete at once.
 */
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [System.Serializable]
    public class EventDefinition
    {
        [SerializeField] private string _name;
        
        [SerializeField]
        private ConditionChecker[] _conditions;

        public string Name => _name;

        public ConditionChecker[] Conditions => _conditions;

        public bool IsComplete()
        {
            return Conditions.All();
        }
    }
}
