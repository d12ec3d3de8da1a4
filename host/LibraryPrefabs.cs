using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// Unity's part of the library objects whose prefabs hold more than their component (host/Prefabs.cs
    /// makes each one): the parts and references their code reads, in their plainest form (no art).
    /// </summary>
    public static class LibraryPrefabs
    {
        /// <summary>The mannequin's six handles, by which its body, limbs and gaze are posed.</summary>
        public static Dummy Dummy(Dummy dummy)
        {
            TransformHandle Handle(string name) => Prefabs.Object3D(name, dummy.transform, typeof(TransformHandle)).GetComponent<TransformHandle>();
            dummy.Body = Handle("Body");
            dummy.LeftHand = Handle("LeftHand");
            dummy.RightHand = Handle("RightHand");
            dummy.LeftFoot = Handle("LeftFoot");
            dummy.RightFoot = Handle("RightFoot");
            dummy.LookAt = Handle("LookAt");
            return dummy;
        }

        /// <summary>The camera whose feed the live image shows, and the image media that holds it.</summary>
        public static LiveImageObject LiveImage(LiveImageObject live)
        {
            Set(live, "_camera", Prefabs.Object3D("Camera", live.transform, typeof(Camera)).GetComponent<Camera>());
            Set(live, "_image", Prefabs.Object3D("Image", live.transform, typeof(ImageMediaObject)).GetComponent<ImageMediaObject>());
            return live;
        }

        /// <summary>
        /// The display's texts (value, description, fetch time, minimum, maximum and average) and
        /// its status light. The historian service's address (_urlFormat) is not known here: it is
        /// left unset, so a fetch fails and shows red.
        /// </summary>
        public static HistorianDataDisplayObject Historian(HistorianDataDisplayObject display)
        {
            var canvas = Child("Canvas", display.transform, typeof(Canvas)).transform;
            Set(display, "_currentValueText", Label("Value", canvas, ""));
            Set(display, "_descriptionText", Label("Description", canvas, ""));
            Set(display, "_fetchDateText", Label("FetchDate", canvas, ""));
            foreach (var part in new[] { "min", "max", "avg" })
            {
                var element = Child(part, canvas);
                Set(display, "_" + part + "Element", element);
                Set(display, "_" + part + "Text", Label("Text", element.transform, ""));
            }

            Set(display, "_statusImage", Child("Status", canvas, typeof(Image)).GetComponent<Image>());
            return display;
        }

        /// <summary>
        /// The plane's chroma key, its display (the player with an image and a video playback,
        /// sized to the media) and the mesh that shows the media.
        /// </summary>
        public static MediaPlaneObject MediaPlane(MediaPlaneObject plane)
        {
            Set(plane, "_chromaKeyEffect", plane.gameObject.AddComponent<ChromaKey>());
            var display = Child("Display", plane.transform, typeof(Canvas), typeof(DisplayGroup));
            ((RectTransform)display.transform).sizeDelta = new Vector2(2f, 2f);
            Set(plane, "_display", display.GetComponent<DisplayGroup>());
            var player = Child("Player", display.transform, typeof(MediaPlayer));
            Child("Image", player.transform, typeof(RawImage), typeof(ImagePlayback));
            Child("Video", player.transform, typeof(VideoPlayback));
            Set(plane, "_player", player.GetComponent<MediaPlayer>());
            Prefabs.Marker("Mesh", plane.transform).AddComponent<MeshDisplay>();
            return plane;
        }
    }
}
