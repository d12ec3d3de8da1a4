/*
 * Serialized clip data with one flag, Spaced, passed to FrameCamera.Teleport.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class HotspotClip : TimelineClip
    {
        [SerializeField]
        private bool _spaced;
        public bool Spaced
        {
            get => _spaced;
            set => _spaced = value;
        }
    }
}
