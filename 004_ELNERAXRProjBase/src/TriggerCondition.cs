using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [Serializable]
    public class TriggerCondition
    {
        [SerializeField] private TriggerMode _mode;

        [SerializeField] private bool _mustLook;

        [SerializeField] private XRObject _target;

        /// <summary>
        /// This is the name of the Tag. So if we have HEAD as a TriggerMode, the tag will be HEAD.
        /// </summary>
        public TriggerMode Mode { get => _mode; set => _mode = value; }

        public XRObject Target { get => _target; set => _target = value; }

        public bool MustLook { get => _mustLook; set => _mustLook = value; }

        public bool IsUsingTarget()
        {
            // && binds tighter than ||, so this is true for HEAD with MustLook set, or for any
            // Object condition. Those are the modes whose verification reads Target.
            return _mode == TriggerMode.HEAD && _mustLook || _mode == TriggerMode.Object;
        }

        private bool IsHead()
        {
            return _mode == TriggerMode.PlayerHead;
        }
    }
}
