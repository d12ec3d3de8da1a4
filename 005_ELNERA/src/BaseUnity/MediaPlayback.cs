/*
 * Typed playback that holds one media item of TMedia. Setting media disposes the previous item if
 * it is loaded, activates the GameObject, loads the new item if needed and then passes it to the
 * subclass through OnSetMedia.
 */
using Cysharp.Threading.Tasks;

namespace ELNERA.BaseUnity
{
    public abstract class MediaPlayback<TMedia> : MediaPlayback where TMedia : IMedia
    {
        private TMedia _media;
        protected abstract void OnSetMedia(TMedia media);

        public TMedia Media => _media;

        protected override IMedia Internal_GetMedia()
        {
            return _media;
        }

        protected override void Internal_SetMedia(IMedia value)
        {
            // Must run before _media is replaced, because DisposeCurrent finds the old item
            // through Internal_GetMedia.
            DisposeCurrent();

            // A value of another type fails here, after the old media has already been disposed.
            var media = (TMedia)value;

            _media = media;

            gameObject.SetActive(true);

            // Only unloaded loadable media is loaded; plain IMedia and items already loaded pass
            // straight through.
            if(value is ILoadableMedia {IsLoaded: false} loadableMedia)
                loadableMedia.Load();

            OnSetMedia(media);

        }

        public override System.Type MediaType => typeof(TMedia);

        public override void Dispose()
        {
            base.Dispose();
            DisposeCurrent();
            _media = default;
        }

        private void DisposeCurrent()
        {
            // Only loaded media is disposed, so an item that was never loaded is left as it is.
            if(Internal_GetMedia() is ILoadableMedia {IsLoaded: true} loadableMedia)
              loadableMedia.Dispose();
        }
    }
}
