/*
 * Video source that hands each clip to VideoHelper.GetVideoInfo; the object passed back is added
 * as a VideoAsset.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace ELNERA.BaseVR
{
    using BaseUnity;
    
    public class ProjectVideoSource : ProjectAssetSource<VideoClip, VideoAsset, VideoAssetInfo>
    {
        public override void GetData(VideoClip asset, Action<UnityEngine.Object> onReady)
        {
            VideoHelper.GetInstance().GetVideoInfo(asset, 5, onReady);
        }
    }
    
    [Serializable]
    public class VideoAssetInfo : AssetInfo<VideoClip> {}
}
