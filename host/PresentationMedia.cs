using ELNERA.BaseUnity;
using ELNERA.BaseVR;
using ELNERA.XRPlatform;
using UnityEngine;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;
using static ELNERA.Host.Prefabs;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the Presentation scene's media: the sources beside the user cameras (the
    /// project's textures and videos, the StreamingAssets folder, the snapshots and the
    /// presentation's exposed media), the shared screen's playbacks for each kind of media, the
    /// menu section whose panel picks the presentation's media, and the screenshot sender (no
    /// layout, no art).
    /// </summary>
    public static class PresentationMedia
    {
        // The panel that a VR player's menu copies waits out of every scene, made once under a holder
        // that is off, as an asset would (a scene context injects all that its scene holds, switched off or not).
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
            }
            AddSources(root.GetComponentInChildren<MediaManager>(true), _templates.GetComponentInChildren<MediaPanel>(true));
            AddPlaybacks(root.GetComponentInChildren<CanvasScreen>(true).Player);
        }

        /// <summary>
        /// Each source on its own object under the media manager, which they register with as they
        /// are injected; the StreamingAssets source offers its media panel in a VR player's menu.
        /// </summary>
        private static void AddSources(MediaManager manager, MediaPanel panel)
        {
            var textures = Object3D("ProjectTextures", manager.transform, typeof(ProjectTexturesSource)).GetComponent<ProjectTexturesSource>();
            textures.Assets = new TextureInfo[0];
            Set(textures, "_id", "Textures");
            var videos = Object3D("ProjectVideos", manager.transform, typeof(ProjectVideoSource)).GetComponent<ProjectVideoSource>();
            videos.Assets = new VideoAssetInfo[0];
            Set(videos, "_id", "Videos");
            Object3D("Snapshots", manager.transform, typeof(SnapshotMediaSource));
            var streaming = Object3D("StreamingAssets", manager.transform, typeof(StreamingAssetsMediaSource), typeof(MediaSourceMenuCreator));
            var reference = ScriptableObject.CreateInstance<UserMenuContentReference>();
            reference.TabId = reference.TabTitle = "Media";
            reference.ContentPanel = panel.GetComponent<DisplayGroup>();
            streaming.GetComponent<MediaSourceMenuCreator>().Reference = reference;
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
            return panel;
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
