/*
 * Samples the VRController's current input source into ClipAsset once per recording update;
 * RequireComponent ensures that controller is on the same object.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(VRController))]
    public class ViveControllerRecorder : BaseRecorder<ViveControllerClip>
    {
        private VRController _controller;

        private void Awake()
        {
            _controller = GetComponent<VRController>();
        }

        protected override void RecordFrame()
        {
            ClipAsset.RecordFrame(_controller.Source);
        }
    }
}
