using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A video asset of a project; it has no thumbnail of its own.
    /// </summary>
    public class VideoAsset : MediaAsset<VideoInfo>, IPlayableMedia
    {
        protected override IEnumerable<Texture2D> GetThumbnails()
        {
            yield break;
        }
    }
}
