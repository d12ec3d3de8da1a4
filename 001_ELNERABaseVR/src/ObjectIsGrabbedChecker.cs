/*
 * Passes when the object's grabbed state equals the expected flag; with the default false it
 * passes while the object is not grabbed.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/Condition/Interaction/ObjectIsGrabbedChecker")]
    public class ObjectIsGrabbedChecker : ConditionChecker
    {
        [SerializeField] private InteractableObject _object;
        [SerializeField] private bool _isGrabbed = false;
        
        public override bool Check()
        {
            return _object.IsGrabbed == _isGrabbed;
        }
    }
}
