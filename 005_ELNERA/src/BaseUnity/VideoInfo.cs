using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// A video as media: where it is played from and its length and size.
    /// </summary>
    public class VideoInfo : ScriptableObject
    {
        public string Url { get; set; }
        public float Duration { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
