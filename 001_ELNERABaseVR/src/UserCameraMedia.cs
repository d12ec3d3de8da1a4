using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    /// <summary>A call participant's camera as media, named by the participant's call uid.</summary>
    public class UserCameraMedia : IMedia
    {
        public UserCameraMedia(uint userUid)
        {
            UserUID = userUid;
        }

        public uint UserUID { get; }
        public string Name => UserUID.ToString();
        public Texture2D[] Thumbnails { get; } = new Texture2D[0];
    }
}
