/*
 * A media panel limited to the media objects of the currently selected presentation scene. On each
 * selection change it clears and repopulates the thumbnail list. ShouldDisplay accepts an id only
 * if some MediaObject in the selected scene has that MediaId.
 */
using System.Linq;
using ELNERA.BaseVR;
using ELNERA.XRProjBase;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class PresentationMediaPanel : MediaPanel
    {
        [Inject]
        private PresentationScene _scene;

        private System.Collections.Generic.IEnumerable<MediaObject> _sceneMedia;

        private void Awake()
        {
            _scene.OnChangeSelection.AddListener(OnChangeSelection);
        }

        private void OnChangeSelection(int index, XRScene selected)
        {
            _sceneMedia = _scene.SelectedScene.GetObjects<MediaObject>();

            ThumbList.Clear();
            PopulateMediaList();
        }

        protected override bool ShouldDisplay(string id)
        {
            return _scene.SelectedScene.GetObjects<MediaObject>().Any(media => media.MediaId == id);
        }
    }
}
