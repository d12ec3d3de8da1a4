using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Controls for one kind of playback; shown while the current playback is of that kind.
    /// </summary>
    public abstract class MediaPlaybackControl : MonoBehaviour
    {
        /// <summary>
        /// Takes the playback if it is of this control's kind; returns whether it did.
        /// </summary>
        public abstract bool Init(IMediaPlayback playback);

        public virtual void Dispose()
        {
            gameObject.SetActive(false);
        }
    }

    public abstract class MediaPlaybackControl<TPlayback> : MediaPlaybackControl where TPlayback : class, IMediaPlayback
    {
        public TPlayback Playback { get; private set; }

        public override bool Init(IMediaPlayback playback)
        {
            if (Playback != null)
                Dispose();

            if (!(playback is TPlayback typed))
                return false;

            Playback = typed;
            gameObject.SetActive(true);
            OnInit(typed);
            return true;
        }

        protected abstract void OnInit(TPlayback playback);

        public override void Dispose()
        {
            Playback = null;
            base.Dispose();
        }
    }
}
