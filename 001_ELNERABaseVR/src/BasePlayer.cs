/*
 * Plays a RecorderClip back one frame per UpdateFrame call. A derived class applies the frame in
 * DoUpdate, and then the clip advances. Play and Stop rewind to frame 0, while Pause and Resume
 * only switch the playing flag, so Resume continues from the frame it stopped on.
 */
using UnityEngine;

namespace ELNERA.BaseVR
{
    public abstract class BasePlayer<T> : MonoBehaviour where T : RecorderClip
    {
        protected bool IsPlaying { get; private set; }
        public T Clip;

        public void SetClip(T clip)
        {
            Clip = clip;
            clip.Reset();
        }
        
        protected abstract void DoUpdate();

        public void UpdateFrame()
        {
            if (!IsPlaying) return;
            
            // The current frame is applied before the clip advances, so the first update after
            // Play shows frame 0.
            DoUpdate();
            Clip.GoToNextFrame();
        }

        public void Play()
        {
            IsPlaying = true;
            Clip.Reset();
        }

        public void Resume()
        {
            IsPlaying = true;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void Stop()
        {
            IsPlaying = false;
            Clip.Reset();
        }
    }
}
