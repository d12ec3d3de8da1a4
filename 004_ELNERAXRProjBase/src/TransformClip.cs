/*
 * Per-key transform data and a keyframed transform clip. TransformFrameData holds one key's time,
 * value and ease flags, with IsDefined telling a set value from the default Empty one.
 * TransformClip.AddKeyAt creates a frame that uses both position and rotation and adds it at the
 * given normalized time.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public struct TransformFrameData
    {
        public float Time { get; private set; }
        public Vector3 Value { get; private set; }
        public bool IsDefined { get; private set; }
        public bool EaseIn { get; private set; }
        public bool EaseOut { get; private set; }
        
        public void Set(float time, Vector3 value, bool easeIn, bool easeOut)
        {
            Time = time;
            Value = value;
            EaseIn = easeIn;
            EaseOut = easeOut;
            // Set is the only way to mark it defined; a default value has IsDefined false.
            IsDefined = true;
        }
        public static TransformFrameData Empty => default;
    }

    public class TransformClip : FrameClip<TransformFrame, TransformData>
    {
        public TransformFrame AddKeyAt(float time)
        {
            // Created without a parent node.
            TransformFrame frame = XRNode.New<TransformFrame>(null);
            frame.NormalizedTime = time;
            frame.Data = new TransformData()
            {
                UsePosition = true,
                UseRotation = true
            };
            
            AddKey(frame);
            return frame;
        }
    }
}
