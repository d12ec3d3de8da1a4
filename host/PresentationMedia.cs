using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using static ELNERA.Host.LicenseScene;
using static ELNERA.Host.Prefabs;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the Presentation scene's media: the sources beside the user cameras (the
    /// project's textures and videos, the StreamingAssets folder, the snapshots and the
    /// presentation's exposed media), the shared screen's playbacks for each kind of media, the
    /// menu section whose panel picks the presentation's media, the media panels' playback
    /// controls, the event system and the screenshot sender (no layout, no art: the project's one
    /// video is a blank placeholder clip).
    /// </summary>
    public static class PresentationMedia
    {
        // The panels that a VR player's menu copies wait out of every scene, made once under a holder
        // that is off, as assets would (a scene context injects all that its scene holds, switched off or not):
        // one for each source offered there, as a panel reads its source's id when it is injected.
        private static GameObject _templates;

        /// <summary>Adds the media to the scene's media manager, shared screen and canvas.</summary>
        public static void Build(Transform root, Transform canvas)
        {
            AddMedia(root);
            Object3D("Presentation", root.GetComponentInChildren<MediaManager>(true).transform, typeof(PresentationMediaSource));
            // The presentation's media are a section of its menu's side panel.
            var section = Child("Media", canvas.GetComponentInChildren<PresentationMenuPanel>(true).transform, typeof(PresentationMenuContent)).GetComponent<PresentationMenuContent>();
            section.Descrption = "Media";
            var panel = MediaPanel<PresentationMediaPanel>("PresentationMediaPanel", section.transform);
            panel.MediaSourceId = "Presentation";
            panel.GetComponent<DisplayGroup>().StartVisible = true;
            Object3D("NetScreenshot", root, typeof(NetScreenshot));
        }

        /// <summary>The sources and playbacks that a scene with a shared screen has (the meeting's too).</summary>
        internal static void AddMedia(Transform root)
        {
            if (_templates == null)
            {
                _templates = Inactive("MediaTemplates", null);
                Object.DontDestroyOnLoad(_templates);
                MediaPanel<MediaPanel>("MediaPanel", _templates.transform);
                MediaPanel<MediaPanel>("VideoPanel", _templates.transform).MediaSourceId = "Videos";
            }
            AddSources(root.GetComponentInChildren<MediaManager>(true), _templates.GetComponentsInChildren<MediaPanel>(true));
            AddPlaybacks(root.GetComponentInChildren<CanvasScreen>(true).Player);
            // The scene's event system, which the zoom control asks for the selected scroll bar.
            Node("EventSystem", root, typeof(EventSystem));
        }

        /// <summary>
        /// Each source on its own object under the media manager, which they register with as they
        /// are injected; the StreamingAssets source and the project's videos (a blank placeholder
        /// clip) offer their media panels in a VR player's menu.
        /// </summary>
        private static void AddSources(MediaManager manager, MediaPanel[] panels)
        {
            var textures = Object3D("ProjectTextures", manager.transform, typeof(ProjectTexturesSource)).GetComponent<ProjectTexturesSource>();
            textures.Assets = new TextureInfo[0];
            Set(textures, "_id", "Textures");
            var videos = Object3D("ProjectVideos", manager.transform, typeof(ProjectVideoSource), typeof(MediaSourceMenuCreator)).GetComponent<ProjectVideoSource>();
            var clip = new VideoClip { name = "Placeholder", length = 2, width = 16, height = 9 };
            videos.Assets = new[] { new VideoAssetInfo { Id = "Placeholder", Asset = clip } };
            Set(videos, "_id", "Videos");
            Offer(videos.gameObject, "Videos", panels[1]);
            Object3D("Snapshots", manager.transform, typeof(SnapshotMediaSource));
            Offer(Object3D("StreamingAssets", manager.transform, typeof(StreamingAssetsMediaSource), typeof(MediaSourceMenuCreator)), "Media", panels[0]);
        }

        /// <summary>A source's tab in a VR player's user menu, with the panel that lists its media.</summary>
        private static void Offer(GameObject source, string tab, MediaPanel panel)
        {
            var reference = ScriptableObject.CreateInstance<UserMenuContentReference>();
            reference.TabId = reference.TabTitle = tab;
            reference.ContentPanel = panel.GetComponent<DisplayGroup>();
            source.GetComponent<MediaSourceMenuCreator>().Reference = reference;
        }

        /// <summary>A media panel: its display group and its thumbnail list, whose item is a radio button with the media's picture and icon.</summary>
        internal static T MediaPanel<T>(string name, Transform parent) where T : MediaPanel
        {
            var panel = Child(name, parent, typeof(CanvasGroup), typeof(DisplayGroup), typeof(T)).GetComponent<T>();
            var list = Child("Thumbnails", panel.transform, typeof(ThumbnailList)).GetComponent<ThumbnailList>();
            var item = Child("Thumbnail", list.transform, typeof(RadioButton), typeof(RawImage), typeof(MediaThumbnail)).GetComponent<MediaThumbnail>();
            item.ImageComponent = item.GetComponent<RawImage>();
            item.IconImage = Child("Icon", item.transform, typeof(Image)).GetComponent<Image>();
            list.ItemPrefab = item;
            list.ItemContainer = list.transform;
            Set(panel, "_thumbsList", list);
            AddControls(panel.transform);
            return panel;
        }

        /// <summary>
        /// The playback controls that a media panel shows for the playback on the screen, each off
        /// until its kind is there: a PDF's pages (previous, next and "page / pages") and its zoom
        /// (a slider and two scroll bars; a drag on it pans).
        /// </summary>
        private static void AddControls(Transform panel)
        {
            var pages = Inactive("Pages", panel, typeof(PageablePlaybackControl)).GetComponent<PageablePlaybackControl>();
            Set(pages, "_previous", Button("Previous", pages.transform, "<"));
            Set(pages, "_next", Button("Next", pages.transform, ">"));
            Set(pages, "_pagesText", Label("Pages", pages.transform, ""));
            var zoom = Inactive("Zoom", panel, typeof(ZoomablePlaybackControl)).GetComponent<ZoomablePlaybackControl>();
            Set(zoom, "_zoomSlider", Child("Slider", zoom.transform, typeof(Slider)).GetComponent<Slider>());
            Set(zoom, "_verticalScrollBar", Child("Vertical", zoom.transform, typeof(Scrollbar)).GetComponent<Scrollbar>());
            Set(zoom, "_horizontalScrollBar", Child("Horizontal", zoom.transform, typeof(Scrollbar)).GetComponent<Scrollbar>());
        }

        /// <summary>The screen's playbacks beside the user camera's, each off until the player opens its kind of media on it.</summary>
        private static void AddPlaybacks(MediaPlayer player)
        {
            Inactive("Image", player.transform, typeof(RawImage), typeof(ImagePlayback));
            Inactive("Video", player.transform, typeof(NetworkedVideoPlayback));
            Inactive("Audio", player.transform, typeof(NetworkedAudioPlayback));
            var pdf = Inactive("PDF", player.transform, typeof(PDFMediaPlayback), typeof(NetworkedPageableMediaPlayback), typeof(NetworkedZoomableMediaPlayback));
            Child("Page", pdf.transform, typeof(RawImage));
        }
    }
}
