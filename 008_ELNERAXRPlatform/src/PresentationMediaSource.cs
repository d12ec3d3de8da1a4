/*
 * Offers the media objects from all of a presentation's scenes as a media source with id
 * Presentation. In Awake it fills its list at once if the scene is already initialized; otherwise
 * it waits for the scene's OnInit event.
 */
using System.Linq;

using ELNERA.BaseVR;

using Zenject;

using Sirenix.Utilities;

using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public class PresentationMediaSource : MediaSource
    {
        private PresentationScene _scene;

        public override string Id => "Presentation";

        [Inject]
        public void Constructor(PresentationScene scene)
        {
            _scene = scene;
        }

        protected override void Awake()
        {
            base.Awake();
            if (_scene.Initialized)
            {
                PopulateMediaList();
            }
            else
            {
                _scene.OnInit.AddListener(PopulateMediaList);
            }
        }

        /// <summary>
        /// Adds only exposed media objects and skips any whose media id is already in MediaMap.
        /// </summary>
        private void PopulateMediaList()
        {
            _scene.AllScenes.SelectMany(scene => scene.GetObjects<MediaObject>())
                .Where(o => o.Exposed && !MediaMap.ContainsKey(o.MediaId))
                .ForEach(m => AddMedia(m.Asset));
        }
    }
}
