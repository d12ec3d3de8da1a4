/*
 * Lists the media of one MediaSource as selectable thumbnails and plays the chosen item on an
 * injected CanvasScreen. At injection it resolves the source by MediaSourceId, adds thumbnails for
 * media already present, then follows the source's add and remove events. When the screen reports
 * a media change, the thumbnails' radio buttons are synced so only the item matching this panel's
 * source and id is selected.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;


namespace ELNERA.BaseVR
{
    public class MediaPanel : PlaybackControlsManager
    {
        public string MediaSourceId
        {
            get => _mediaSourceId;
            set => _mediaSourceId = value;
        }
        [SerializeField]
        [FormerlySerializedAs("MediaSourceId")]
        private string _mediaSourceId = "StreamingAssets";

        [SerializeField]
        [FormerlySerializedAs("ThumbsList")]
        private ThumbnailList _thumbsList;
        protected ThumbnailList ThumbList => _thumbsList;

        private MediaSource _source;
        private CanvasScreen _screen;
        private bool _ready;

        [Inject]
        public void Constructor(CanvasScreen screen, MediaManager mediaManager)
        {
            // A repeated injection returns here, so listeners and thumbnails are not added twice.
            if(_ready)
                return;
            _screen = screen;
            _screen.OnMediaChanged.AddListener(OnMediaLoaded);
            
            Init(_screen.Player);
            
            _source = mediaManager.GetMediaSource(_mediaSourceId);
            // Media already in the source are listed before subscribing to OnAddMedia.
            PopulateMediaList();

            _source.OnAddMedia.AddListener(AddThumbnail);
            _source.OnRemoveMedia.AddListener(RemoveThumbnail);

            _ready = true;
        }

        protected void PopulateMediaList()
        {
            foreach(var media in _source.MediaMap)
            {
                AddThumbnail(media.Key, media.Value);
            }
        }

        private void AddThumbnail(string id, IMedia data)
        {
            if(!ShouldDisplay(id))
                return;
            
            var thumb = _thumbsList.AddItem(id, new MediaItemData(data));
            PrepareThumbnail(thumb);
        }

        private void RemoveThumbnail(string id)
        {
            if (_thumbsList.HasItem(id))
            {
                _thumbsList.RemoveItem(id);
            }
        }
        
        /// <summary>
        /// Filter hook for subclasses; returning false skips a thumbnail when it is added.
        /// </summary>
        protected virtual bool ShouldDisplay(string id) => true;

        private void OnMediaLoaded(MediaChangedArgs args)
        {
            foreach(var media in _thumbsList)
            {
                var radio = media.RadioBtn;
                // A match needs both ids: the same media id from another source leaves every
                // thumbnail here deselected.
                bool shouldSelect = args.SourceId == _mediaSourceId && args.MediaId == media.Id;
                radio.SetSelected(shouldSelect, false);
            }
        }

        private void PrepareThumbnail(MediaThumbnail thumb)
        {
            thumb.RadioBtn.SelectOnStart(false, false);
            thumb.OnSelected.AddListener(() =>
            {
                _screen.PlayMedia(_mediaSourceId, thumb.Info.Id);
            });
        }
    }
}
