/*
 * Concrete media object pairing a VideoAsset with VideoInfo media, marked as visual.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class VideoMediaObject : MediaObject<VideoAsset, VideoInfo>, IVisualMediaObject
    {
    }
}
