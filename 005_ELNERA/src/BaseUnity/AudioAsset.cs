/*
 * Wraps an imported AudioClip as a media asset whose only thumbnail is a shared placeholder image,
 * loaded once from Resources and reused by every audio asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class AudioAsset : MediaAsset<AudioClip>, IPlayableMedia
    {
        private static Texture2D _defaultThumbnail;
        public static Texture2D DefaultThumbnail
        {
            get
            {
                if (_defaultThumbnail.IsRefNull())
                {
                    _defaultThumbnail = Resources.Load<Texture2D>("Default_Audio_Background");
                }
                return _defaultThumbnail;
            }
        }

        protected override IEnumerable<Texture2D> GetThumbnails()
        {
            yield return DefaultThumbnail;
        }

        /// <summary>
        /// Destroys the clip first, then the base call destroys the asset object itself.
        /// </summary>
        public override void Dispose()
        {
            DestroyImmediate(Target);
            base.Dispose();
        }
    }
}
