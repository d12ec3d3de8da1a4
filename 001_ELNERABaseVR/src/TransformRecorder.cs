/*
 * Appends this object's local position and rotation to ClipAsset once per recording update.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
   public class TransformRecorder : BaseRecorder<TransformClip>
   {
        protected override void RecordFrame()
        {
            ClipAsset.RecordFrame(transform);
        }
   }
}
