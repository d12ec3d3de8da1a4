/*
 * Scene object carrying a serialized flag that marks whether it can be interacted with.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class XRModelPart : XRObject
    {
        [SerializeField] private bool _isInteractable;

        public bool IsInteractable
        {
            get => _isInteractable;
            set => _isInteractable = value;
        }
    }
}
