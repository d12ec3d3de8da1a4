/*
 * Base class for recorded clips. Subclasses store the frames and report FrameCount, while this
 * class keeps the shared FrameIndex and moves it one step per GoToNextFrame according to the loop
 * mode.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    public abstract class RecorderClip : ScriptableObject
    {
        public enum LoopMode
        {
            None,
            Loop,
            PingPong
        }

        public LoopMode Loop;
        private bool _backwards;
        
        public UnityEvent OnComplete;

        public abstract int FrameCount { get; }

        public int FrameIndex { get; private set; }
        
        public abstract void Clear();

        public virtual void GoToNextFrame()
        {
            FrameIndex = _backwards ? FrameIndex - 1 : FrameIndex + 1;
            // With 3 frames, Loop goes 0,1,2,0 and PingPong goes 0,1,2,1,0,1. None fires
            // OnComplete and stays on frame 2, and it does both again on every further call.
            if (FrameIndex >= FrameCount)
            {
                if (Loop is LoopMode.Loop)
                {
                    FrameIndex = 0;
                    return;
                }
                if (Loop is LoopMode.PingPong)
                {
                    FrameIndex -= 2;
                    _backwards = true;
                    return;
                }
                
                OnComplete?.Invoke();
                FrameIndex = FrameCount - 1;
                return;
            }

            // This is reached only while moving backwards; the index bounces to 1 so that frame 0
            // is not shown twice in a row.
            if (FrameIndex < 0)
            {
                _backwards = false;
                FrameIndex = 1;
            }
        }

        public virtual void Reset()
        {
            FrameIndex = 0;
        }
    }
}
