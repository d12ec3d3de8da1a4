// Stand-in for UnityEngine.Networking.DownloadHandlerAudioClip and UnityWebRequestMultimedia: the
// downloaded bytes are decoded into an AudioClip (WAV directly, OGG through NVorbis).
using System;

namespace UnityEngine.Networking
{
    public partial class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;
        private readonly AudioType _type;

        public AudioClip audioClip { get; private set; }

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _url = url;
            _type = audioType;
        }

        internal override void ReceiveData(byte[] bytes)
        {
            base.ReceiveData(bytes);
            audioClip = AudioClip.Decode(bytes, _type, System.IO.Path.GetFileNameWithoutExtension(_url));
        }

        /// <summary>Throws when the request failed, as Unity does.</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (www.result != UnityWebRequest.Result.Success)
                throw new InvalidOperationException("Cannot get content from an unsuccessful request: " + www.error);
            return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
        }
    }

    public static partial class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType));
        }
    }
}
