using System;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A component that shows media of one type. A <see cref="MediaPlayer"/> picks the playback by
    /// <see cref="MediaType"/>; disposing hides the playback.
    /// </summary>
    public abstract class MediaPlayback : MonoBehaviour, IMediaPlayback
    {
        public event Action<IMedia> OnLoad;

        public IMedia Media
        {
            get => Internal_GetMedia();
            set
            {
                Internal_SetMedia(value);
                OnLoad?.Invoke(value);
            }
        }

        public abstract Type MediaType { get; }

        protected abstract IMedia Internal_GetMedia();
        protected abstract void Internal_SetMedia(IMedia value);

        public virtual void Dispose()
        {
            gameObject.SetActive(false);
        }
    }
}
