using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Reads videos' information (where they play from, length, size) and starts videos on a
    /// player once they are prepared. It lives on its own object, made when first asked for.
    /// </summary>
    public class VideoHelper : MonoBehaviour
    {
        private static VideoHelper _instance;

        public static VideoHelper GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GameObject(nameof(VideoHelper)).AddComponent<VideoHelper>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }

        /// <summary>
        /// Hands the clip's information to onReady as a VideoInfo; the thumbnail would be taken at
        /// thumbnailFrame, but no frame can be decoded here, so the video has none.
        /// </summary>
        public void GetVideoInfo(VideoClip clip, int thumbnailFrame, Action<UnityEngine.Object> onReady)
        {
            var info = ScriptableObject.CreateInstance<VideoInfo>();
            info.name = clip.name;
            info.Url = clip.originalPath;
            info.Duration = (float)clip.length;
            info.Width = (int)clip.width;
            info.Height = (int)clip.height;
            onReady?.Invoke(info);
        }

        /// <summary>Points the player at the video, and plays it once prepared; onPlay follows.</summary>
        public Coroutine PlayVideo(VideoPlayer player, VideoInfo video, Action onPlay)
        {
            return StartCoroutine(PlayRoutine(player, video, onPlay));
        }

        private static IEnumerator PlayRoutine(VideoPlayer player, VideoInfo video, Action onPlay)
        {
            player.url = video.Url;
            player.Prepare();
            while (!player.isPrepared) yield return null;
            player.Play();
            onPlay?.Invoke();
        }
    }
}
