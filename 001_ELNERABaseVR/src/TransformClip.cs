/*
 * Stores one local position and rotation per recorded frame, and during playback returns the frame
 * at the shared FrameIndex.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class TransformClip : RecorderClip
    {
        private static readonly TransformFrame DefaultFrame;

        public List<TransformFrame> Frames = new();

        /// <summary>
        /// Indexes Frames directly, so an empty clip or an index past the end throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TransformFrame CurrentFrame => Frames[FrameIndex];

        public override int FrameCount => Frames.Count;

        public void RecordFrame(Transform transform)
        {
            // Local values are stored, so playback reproduces the pose relative to the parent.
            TransformFrame frame = new()
            {
                Position = transform.localPosition,
                Rotation = transform.localRotation
            };

            Frames.Add(frame);
        }

        public Vector3 GetPosition()
        {
            return CurrentFrame.Position;
        }

        public Quaternion GetRotation()
        {
            return CurrentFrame.Rotation;
        }

        public override void Clear()
        {
            Frames.Clear();
        }
    }
}
