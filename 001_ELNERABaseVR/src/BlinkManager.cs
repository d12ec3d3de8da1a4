/*
 * Adds a delay before a tooltip activates. Enable waits _enableWaitTime seconds before calling the
 * base Enable, and a Disable during that wait cancels it through the _enable flag. Activation is
 * also held back while the interactable is grabbed, and activating or deactivating starts or stops
 * the glow blink.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    public class BlinkManager : TooltipManager
    {
        [SerializeField, FormerlySerializedAs("Interactable")]
        private InteractableObject _interactable;
        public InteractableObject Interactable { get => _interactable; set => _interactable = value; }

        [SerializeField]
        private float _enableWaitTime = 1;

        private bool _enable;

        protected override bool ShouldActivate()
        {
            return !Interactable.IsGrabbed && base.ShouldActivate();
        }

        public override void Enable()
        {
            _enable = true;
            StartCoroutine(DoEnable());
        }

        public override void Disable()
        {
            base.Disable();
            _enable = false;
        }

        /// <summary>
        /// With a wait of 1 second, a Disable at 0.5 seconds sets _enable to false, so base.Enable
        /// is skipped when the wait ends.
        /// </summary>
        private IEnumerator DoEnable()
        {
            yield return new WaitForSeconds(_enableWaitTime);
            if (_enable)
            {
                base.Enable();
            }
        }

        protected override void OnActivate()
        {
            Interactable.Glow.Blink();
        }

        protected override void OnDeactivate()
        {
            Interactable.Glow.StopBlink();
        }
    }
}
