using System;
using UnityEngine;
using UnityEngine.Video;

namespace ELNERA.BaseUnity
{
    public static class VideoPlayerExtensions
    {
        /// <summary>Plays the video on the player once it is prepared, then calls onPlay.</summary>
        public static Coroutine PlayVideo(this VideoPlayer player, VideoInfo video, Action onPlay)
        {
            return VideoHelper.GetInstance().PlayVideo(player, video, onPlay);
        }
    }
}
